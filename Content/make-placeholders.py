#!/usr/bin/env python3
# Remakes the blank placeholder content of PowerDiamonds (there is no art, font or sound of the game).
#
#   python3 Content/make-placeholders.py [--skip-fonts]
#
# Every asset the program loads through its ContentManagers (RootDirectory "Content") gets an .xnb
# (MonoGame DesktopGL, XNB version 5, LZ4-compressed) under the exact name and case the code asks for:
#   Texture2D    flat mid-grey (128,128,128,255) at the size the layout expects; Core/Textures/blank opaque white 1x1
#   SpriteSheet  a grey texture plus its list of sprite rectangles (read by stubs/SpriteSheetRuntime)
#   SoundEffect  0.1 s of silence (16-bit PCM, mono, 22050 Hz)
#   Song         the .xnb plus the silent Ogg Vorbis file it names (1 s, written by this script; DesktopGL
#                plays Songs with NVorbis)
#   SpriteFont   printable ASCII 32..126, DefaultCharacter '?', from Debian's fonts-dejavu-core, built by
#                MonoGame's mgcb (the only part needing a tool; install it once with
#                  dotnet tool install dotnet-mgcb --version 3.8.3 --tool-path /tmp/mgcb
#                and put it on PATH or in $MGCB). --skip-fonts keeps the font .xnb files already here.
# Nothing of this runs at build time: the .xnb/.ogg files are committed.
# Standard library only.

import os
import shutil
import struct
import subprocess
import sys
import tempfile

# ----------------------------------------------------------------------------- the assets (name: size)

CELL = (222, 188)   # one reel cell
REEL = (222, 564)   # one whole reel column


def frames(count, size=CELL):
    return [size] * count


ASSETS = [
    # Texture2D: (width, height)
    ("Texture2D", "Core/Textures/blank", (1, 1)),
    ("Texture2D", "Games/Fruits/Backgrounds/background", (1422, 800)),
    ("Texture2D", "Games/Fruits/Textures/respin_reel", REEL),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winlinepoints", (44, 360)),
    ("Texture2D", "Core/Textures/particlestar", (32, 32)),
    ("Texture2D", "Core/Textures/particleshpere", (32, 32)),
    ("Texture2D", "Core/Textures/particle_shape_burst", (32, 32)),
    ("Texture2D", "Menu/btnMenuSettings", (64, 128)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winlineinfo", (1150, 600)),
    ("Texture2D", "Games/Fruits/Textures/winalertborder1", CELL),
    ("Texture2D", "Games/Fruits/Textures/winalertborder2", CELL),
    ("Texture2D", "Games/Fruits/Textures/winalertborder1_l", REEL),
    ("Texture2D", "Games/Fruits/Textures/winalertborder2_l", REEL),
    ("Texture2D", "Games/Fruits/Textures/feature_top", REEL),
    ("Texture2D", "Games/Fruits/Textures/feature_center", REEL),
    ("Texture2D", "Games/Fruits/Textures/feature_bottom", REEL),
    ("Texture2D", "Games/Fruits/Backgrounds/paytable", (1422, 800)),
    ("Texture2D", "Games/Fruits/Textures/paytable_reels", (250, 372)),
    ("Texture2D", "Core/Textures/ladder/en/ladder", (400, 1353)),
    ("Texture2D", "Core/Textures/ladder/en/ladderbuttons", (400, 320)),
    ("Texture2D", "Core/Textures/ladder/de/ladder", (400, 1353)),
    ("Texture2D", "Core/Textures/ladder/de/ladderbuttons", (400, 320)),
    ("Texture2D", "Core/Textures/ladder/ladderwinborder", (432, 1389)),
    ("Texture2D", "Menu/menudlg", (1280, 520)),
    ("Texture2D", "Menu/btnFacebook", (192, 64)),
    ("Texture2D", "Menu/tournament_0", (400, 200)),
    ("Texture2D", "Menu/tournament_1", (400, 200)),
    ("Texture2D", "Menu/tournament_2", (400, 200)),
    ("Texture2D", "Menu/tournament_3", (400, 200)),
    ("Texture2D", "Menu/tournament_4", (400, 200)),
    ("Texture2D", "Menu/tournament_5", (400, 200)),
    ("Texture2D", "Menu/tournament_6", (400, 200)),
    ("Texture2D", "Menu/tournament_7", (400, 200)),
    ("Texture2D", "Menu/tournament_8", (400, 200)),
    ("Texture2D", "Menu/tournament_9", (400, 200)),
    ("Texture2D", "Menu/tournament_10", (400, 200)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winline1", (1150, 40)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winline2", (1150, 40)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winline3", (1150, 40)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winline4", (1150, 416)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winline5", (1150, 416)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winline6", (1150, 416)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winline7", (1150, 416)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winline8", (1150, 228)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winline9", (1150, 228)),
    ("Texture2D", "Games/Fruits/Textures/Winlines/winline10", (1150, 228)),
    # SpriteSheet: list of sprite sizes, index order
    ("SpriteSheet", "Games/Fruits/Symbols/symbols", frames(9)),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_teaser", frames(9)),
    ("SpriteSheet", "Gamebar/gamebar3", [(1356, 110), (120, 320), (160, 320), (120, 320), (120, 210), (120, 60),
                                         (700, 40), (200, 60), (400, 12), (400, 12), (200, 60)]),
    ("SpriteSheet", "Menu/tournament_widget", [(220, 60), (120, 30), (220, 560), (110, 40), (210, 60)]),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_seven", frames(25)),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_bell", frames(13)),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_melon", frames(13)),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_grapes", frames(13)),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_plum", frames(13)),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_orange", frames(13)),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_lemon", frames(13)),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_cherry", frames(13)),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_diamond", frames(28)),
    ("SpriteSheet", "Games/Fruits/Textures/Winlines/winborders", frames(4, (216, 182)) + frames(4, REEL)),
    ("SpriteSheet", "Core/Animations/animation_coin", frames(17, (64, 64))),
    ("SpriteSheet", "Core/Animations/animation_diamond", frames(24, (64, 64))),
    ("SpriteSheet", "Games/Fruits/Symbols/animation_transform", frames(15)),
    ("SpriteSheet", "Menu/menu_base", [(300, 240), (300, 320), (1280, 520), (600, 300)]),
    ("SpriteSheet", "Menu/menu_tournament", [(600, 60), (600, 60)]),
    # SpriteFont: (DejaVu file, size)
    ("SpriteFont", "Gamebar/fontMessage", ("DejaVuSans-Bold.ttf", 36)),
    ("SpriteFont", "Gamebar/fontMessage_shadow", ("DejaVuSans-Bold.ttf", 36)),
    ("SpriteFont", "Gamebar/fontScore", ("DejaVuSans-Bold.ttf", 32)),
    ("SpriteFont", "Gamebar/fontScore_shadow", ("DejaVuSans-Bold.ttf", 32)),
    ("SpriteFont", "Gamebar/fontScoreSmall", ("DejaVuSans-Bold.ttf", 24)),
    ("SpriteFont", "Gamebar/fontScoreSmall_shadow", ("DejaVuSans-Bold.ttf", 24)),
    ("SpriteFont", "Menu/fontMenu", ("DejaVuSans-Bold.ttf", 24)),
    ("SpriteFont", "Games/Fruits/Fonts/fontPaytable", ("DejaVuSans-Bold.ttf", 24)),
    ("SpriteFont", "Menu/font_menu_level", ("DejaVuSans-Bold.ttf", 28)),
    # SoundEffect: milliseconds of silence
    ("SoundEffect", "Menu/Sounds/intro", 100),
    ("SoundEffect", "Games/Fruits/Sounds/reelrun", 100),
    ("SoundEffect", "Core/Sounds/stop", 100),
    ("SoundEffect", "Games/Fruits/Sounds/reelstop", 100),
    ("SoundEffect", "Core/Sounds/changebet", 100),
    ("SoundEffect", "Core/Sounds/collect2", 100),
    ("SoundEffect", "Core/Sounds/cash", 100),
    ("SoundEffect", "Core/Sounds/click", 100),
    ("SoundEffect", "Core/Sounds/Click", 100),
    ("SoundEffect", "Core/Sounds/buttonAutoPlayOn", 100),
    ("SoundEffect", "Core/Sounds/buttonAutoPlayOff", 100),
    ("SoundEffect", "Menu/Sounds/menu_forward", 100),
    ("SoundEffect", "Menu/Sounds/menu_backward", 100),
    ("SoundEffect", "Menu/Sounds/menu_button", 100),
    ("SoundEffect", "Menu/Sounds/levelup", 100),
    ("SoundEffect", "Games/Fruits/Sounds/winalert", 100),
    ("SoundEffect", "Games/Fruits/Sounds/cashrain", 100),
    ("SoundEffect", "Games/Fruits/Sounds/expand", 100),
    ("SoundEffect", "Core/Sounds/Ladder/ladder_collect", 100),
    ("SoundEffect", "Core/Sounds/Ladder/ladder_down", 100),
    ("SoundEffect", "Core/Sounds/Ladder/ladder_loose", 100),
    ("SoundEffect", "Core/Sounds/Ladder/ladder_playoff", 100),
    ("SoundEffect", "Core/Sounds/Ladder/ladder_suspense", 100),
    ("SoundEffect", "Core/Sounds/Ladder/ladder_up", 100),
    # Song: milliseconds of silence
    ("Song", "Games/Fruits/Sounds/winsounds/creditrack", 1000),
    ("Song", "Core/Sounds/Ladder/ladder_win", 1000),
    ("Song", "Games/Fruits/Sounds/winlines/output0_50", 6000),
    ("Song", "Games/Fruits/Sounds/winlines/output50_200", 6000),
    ("Song", "Games/Fruits/Sounds/winlines/output200_1000", 6000),
    ("Song", "Games/Fruits/Sounds/winlines/output1000", 6000),
]

GREY = bytes((128, 128, 128, 255))
WHITE = bytes((255, 255, 255, 255))
MAX_TEXTURE = 2048          # Reach profile limit
RATE = 22050
FONT_DIR = "/usr/share/fonts/truetype/dejavu"

READER = "Microsoft.Xna.Framework.Content.%sReader, MonoGame.Framework"
RECT_LIST_READER = ("Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Rectangle, "
                    "MonoGame.Framework]], MonoGame.Framework")
SHEET_READER = "SpriteSheetRuntime.SpriteSheetReader, PowerDiamonds"

# ----------------------------------------------------------------------------- XNB writing
# The payload is kept as a list of pieces: bytes, or (pattern, count) for a run of one repeated pattern,
# so that flat textures and silence compress to almost nothing.


def u32(v):
    return struct.pack("<I", v)


def i32(v):
    return struct.pack("<i", v)


def uleb(v):
    out = bytearray()
    while True:
        b = v & 0x7F
        v >>= 7
        if v:
            out.append(b | 0x80)
        else:
            out.append(b)
            return bytes(out)


def xstring(s):
    data = s.encode("utf-8")
    return uleb(len(data)) + data


def lz4(pieces):
    """LZ4 block stream: literals for bytes, one overlapping match (offset = pattern length) per run."""
    out = bytearray()
    lit = bytearray()

    def length_ext(n):
        while n >= 255:
            out.append(255)
            n -= 255
        out.append(n)

    def sequence(offset=None, match=0):
        ll = len(lit)
        ml = match - 4 if offset else 0
        out.append((min(ll, 15) << 4) | min(ml, 15))
        if ll >= 15:
            length_ext(ll - 15)
        out.extend(lit)
        if offset:
            out.extend(struct.pack("<H", offset))
            if ml >= 15:
                length_ext(ml - 15)

    for piece in pieces:
        if isinstance(piece, tuple):
            pattern, count = piece
            total = len(pattern) * count
            if total < 256:
                lit.extend(pattern * count)
                continue
            # first copy as literal, the rest as a match; keep 16 bytes back as literals so the
            # block always ends with literals, as LZ4 requires
            keep = (16 + len(pattern) - 1) // len(pattern)
            lit.extend(pattern)
            sequence(len(pattern), total - len(pattern) * (1 + keep))
            lit = bytearray(pattern * keep)
        else:
            lit.extend(piece)
    sequence()
    return bytes(out)


def xnb(readers, body):
    """readers: reader type names (type id = index + 1); body: pieces of the primary object."""
    head = [uleb(len(readers))]
    for name in readers:
        head += [xstring(name), i32(0)]
    head.append(uleb(0))                        # shared resources
    pieces = head + body
    size = sum(len(p[0]) * p[1] if isinstance(p, tuple) else len(p) for p in pieces)
    data = lz4(pieces)
    return b"XNBd" + bytes((5, 0x40)) + u32(14 + len(data)) + u32(size) + data


def texture_body(width, height, color):
    # SurfaceFormat.Color, width, height, 1 level, level size, pixels
    return [i32(0) + u32(width) + u32(height) + u32(1) + u32(width * height * 4), (color, width * height)]


def texture(size, color=GREY):
    return xnb([READER % "Texture2D"], [uleb(1)] + texture_body(size[0], size[1], color))


def pack(sizes):
    """Shelf-packs the sprites (in index order) into one texture no wider than MAX_TEXTURE."""
    rects, x, y, row, width = [], 0, 0, 0, 0
    for w, h in sizes:
        if x + w > MAX_TEXTURE:
            x, y, row = 0, y + row, 0
        rects.append((x, y, w, h))
        x, row, width = x + w, max(row, h), max(width, x + w)
    return rects, (width, y + row)


def sprite_sheet(sizes):
    # SpriteSheetReader: ReadObject<Texture2D>, ReadObject<List<Rectangle>>
    rects, size = pack(sizes)
    assert size[0] <= MAX_TEXTURE and size[1] <= MAX_TEXTURE, size
    body = [uleb(1), uleb(2)] + texture_body(size[0], size[1], GREY) + [uleb(3) + u32(len(rects))]
    body += [b"".join(i32(v) for r in rects for v in r)]
    return xnb([SHEET_READER, READER % "Texture2D", RECT_LIST_READER, READER % "Rectangle"], body)


def sound_effect(ms):
    samples = RATE * ms // 1000
    # WAVEFORMATEX: PCM, mono, 22050 Hz, 16 bit
    fmt = struct.pack("<HHIIHHH", 1, 1, RATE, RATE * 2, 2, 16, 0)
    return xnb([READER % "SoundEffect"],
               [uleb(1) + u32(len(fmt)) + fmt + u32(samples * 2), (b"\0\0", samples),
                i32(0) + i32(samples) + i32(ms)])


def song(ogg_name, ms):
    # SongReader: file name relative to the .xnb, ReadObject<int> duration
    return xnb([READER % "Song", READER % "Int32"], [uleb(1) + xstring(ogg_name) + uleb(2) + i32(ms)])

# ----------------------------------------------------------------------------- silent Ogg Vorbis


class BitWriter:
    """Vorbis bit packing: least significant bit first."""

    def __init__(self):
        self.data, self.acc, self.n = bytearray(), 0, 0

    def put(self, value, bits):
        self.acc |= value << self.n
        self.n += bits
        while self.n >= 8:
            self.data.append(self.acc & 0xFF)
            self.acc >>= 8
            self.n -= 8

    def bytes(self):
        return bytes(self.data) + (bytes((self.acc,)) if self.n else b"")


def vorbis_setup():
    # one codebook, one floor 1 without partitions, one empty residue, one mapping, one short-block mode:
    # every audio packet then only says "floor unused" = silence
    b = BitWriter()
    b.put(0, 8)                                         # 1 codebook
    b.put(0x564342, 24); b.put(1, 16); b.put(2, 24)     # sync, 1 dimension, 2 entries
    b.put(0, 1); b.put(0, 1); b.put(0, 5); b.put(0, 5)  # not ordered, not sparse, both lengths 1
    b.put(0, 4)                                         # no lookup
    b.put(0, 6); b.put(0, 16)                           # 1 time domain transform (0)
    b.put(0, 6); b.put(1, 16)                           # 1 floor, type 1
    b.put(0, 5); b.put(0, 2); b.put(7, 4)               # 0 partitions, multiplier 1, range bits 7
    b.put(0, 6); b.put(0, 16)                           # 1 residue, type 0
    b.put(0, 24); b.put(0, 24); b.put(31, 24)           # begin 0, end 0, partition size 32
    b.put(0, 6); b.put(0, 8)                            # 1 classification, classbook 0
    b.put(0, 3); b.put(0, 1)                            # cascade 0
    b.put(0, 6); b.put(0, 16)                           # 1 mapping, type 0
    b.put(0, 1); b.put(0, 1); b.put(0, 2)               # 1 submap, no coupling, reserved
    b.put(0, 8); b.put(0, 8); b.put(0, 8)               # submap: time, floor 0, residue 0
    b.put(0, 6)                                         # 1 mode
    b.put(0, 1); b.put(0, 16); b.put(0, 16); b.put(0, 8)  # short block, window 0, transform 0, mapping 0
    b.put(1, 1)                                         # framing
    return b"\x05vorbis" + b.bytes()


def ogg_crc(data):
    crc = 0
    for byte in data:
        crc ^= byte << 24
        for _ in range(8):
            crc = ((crc << 1) ^ 0x04C11DB7) if crc & 0x80000000 else (crc << 1)
            crc &= 0xFFFFFFFF
    return crc


def ogg_page(packets, flags, granule, sequence):
    lacing = bytearray()
    for p in packets:
        lacing += bytes((255,)) * (len(p) // 255) + bytes((len(p) % 255,))
    assert len(lacing) <= 255
    page = bytearray(b"OggS" + bytes((0, flags)) + struct.pack("<qIII", granule, 0x504C4143, sequence, 0)
                     + bytes((len(lacing),)) + lacing + b"".join(packets))
    page[22:26] = u32(ogg_crc(page))
    return bytes(page)


def silent_ogg(ms):
    samples = RATE * ms // 1000
    ident = b"\x01vorbis" + struct.pack("<IBIiiiBB", 0, 1, RATE, 0, 0, 0, 0x88, 1)  # blocksizes 256/256
    vendor = b"make-placeholders.py"
    comment = b"\x03vorbis" + u32(len(vendor)) + vendor + u32(0) + b"\x01"
    audio = [b"\x00"] * (samples // 128 + 2)          # each short block adds 128 samples
    out = ogg_page([ident], 0x02, 0, 0) + ogg_page([comment, vorbis_setup()], 0, 0, 1)
    for seq, i in enumerate(range(0, len(audio), 250), 2):  # a page holds at most 255 packets
        chunk = audio[i:i + 250]
        last = i + 250 >= len(audio)
        out += ogg_page(chunk, 0x04 if last else 0, samples if last else (i + len(chunk) - 1) * 128, seq)
    return out

# ----------------------------------------------------------------------------- fonts (mgcb)

SPRITEFONT = """<?xml version="1.0" encoding="utf-8"?>
<XnaContent xmlns:Graphics="Microsoft.Xna.Framework.Content.Pipeline.Graphics">
  <Asset Type="Graphics:FontDescription">
    <FontName>%s</FontName>
    <Size>%d</Size>
    <Spacing>0</Spacing>
    <UseKerning>true</UseKerning>
    <Style>Regular</Style>
    <DefaultCharacter>?</DefaultCharacter>
    <CharacterRegions>
      <CharacterRegion><Start>&#32;</Start><End>&#126;</End></CharacterRegion>
    </CharacterRegions>
  </Asset>
</XnaContent>
"""


def build_fonts(root, fonts):
    mgcb = os.environ.get("MGCB") or shutil.which("mgcb")
    if not mgcb:
        sys.exit("mgcb not found: dotnet tool install dotnet-mgcb --version 3.8.3 --tool-path /tmp/mgcb, "
                 "then MGCB=/tmp/mgcb/mgcb (or run with --skip-fonts)")
    with tempfile.TemporaryDirectory() as tmp:
        args = [mgcb, "/platform:DesktopGL", "/compress", "/outputDir:" + root,
                "/intermediateDir:" + os.path.join(tmp, "obj"), "/processorParam:TextureFormat=Color"]
        for name, (ttf, size) in fonts:
            source = os.path.join(tmp, name + ".spritefont")
            os.makedirs(os.path.dirname(source), exist_ok=True)
            with open(source, "w") as f:
                f.write(SPRITEFONT % (os.path.join(FONT_DIR, ttf), size))
            args.append("/build:" + name + ".spritefont")
        subprocess.run(args, cwd=tmp, check=True, stdout=subprocess.DEVNULL)

# ----------------------------------------------------------------------------- main


def write(root, name, data):
    path = os.path.join(root, name)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)


def main():
    root = os.path.dirname(os.path.abspath(__file__))
    fonts = []
    for kind, name, spec in ASSETS:
        if kind == "Texture2D":
            write(root, name + ".xnb", texture(spec, WHITE if name == "Core/Textures/blank" else GREY))
        elif kind == "SpriteSheet":
            write(root, name + ".xnb", sprite_sheet(spec))
        elif kind == "SoundEffect":
            write(root, name + ".xnb", sound_effect(spec))
        elif kind == "Song":
            ogg = os.path.basename(name) + ".ogg"
            write(root, name + ".xnb", song(ogg, spec))
            write(root, os.path.join(os.path.dirname(name), ogg), silent_ogg(spec))
        elif kind == "SpriteFont":
            fonts.append((name, spec))
    if "--skip-fonts" not in sys.argv:
        build_fonts(root, fonts)
    for kind, name, spec in ASSETS:
        print("%-12s %-50s %s" % (kind, name, spec if kind != "SpriteSheet" else "%d sprites" % len(spec)))


if __name__ == "__main__":
    main()
