#!/bin/bash
# Makes a sample disc for the CD-ROM drive stand-in: DIR/D/ holds three tones of 4, 5 and 6 s
# (CDDB disc id 0a000f03). Use it with RAPTOR_CDROM=DIR.
set -e
mkdir -p "$1/D"
for t in 1:4:440 2:5:550 3:6:660; do
	IFS=: read n s f <<< "$t"
	ffmpeg -v error -y -f lavfi -i "sine=frequency=$f:sample_rate=44100:duration=$s" \
		-ac 2 -c:a pcm_s16le "$1/D/Track0$n.wav"
done
