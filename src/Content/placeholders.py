#!/usr/bin/env python3
"""Placeholder content for missing art: writes a blank .xnb for every asset the game loads.

The game's art, sounds and Jam2 effect are missing, and MonoGame's content builder can't make
them here, so this writes stand-ins straight in MonoGame 3.8.3's DesktopGL .xnb layout:
textures of one plain colour (a sprite sheet as wide as its frames, as tall as one frame),
a tenth of a second of silence for each sound, a pass-through Jam2 effect with the parameters
Player sets, and a tiny 3x5 pixel font for the menus.
Usage: placeholders.py OUTPUT_CONTENT_FOLDER
"""
import glob, os, re, struct, sys, zlib

SRC = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
OUT = sys.argv[1]
SINGLE = 160  # side of a single-image texture
MASKS = 24    # Mask.LoadContent loads masks/mask0 .. masks/mask23


def varint(n):
    out = b""
    while n >= 0x80:
        out += bytes([n & 0x7F | 0x80])
        n >>= 7
    return out + bytes([n])


def string(s):
    data = s.encode()
    return varint(len(data)) + data


def i32(*values):
    return struct.pack("<%di" % len(values), *values)


def write(name, readers, body):
    data = varint(len(readers)) + b"".join(string(r) + i32(0) for r in readers) + varint(0) + body
    path = os.path.join(OUT, name + ".xnb")
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(b"XNBd\x05\x00" + i32(10 + len(data)) + data)


def texture_data(width, height, pixels):
    return i32(0, width, height, 1, len(pixels)) + pixels


def texture(name, width, height):
    colour = zlib.crc32(name.encode()).to_bytes(4, "little")[:3] + b"\xff"
    write(name, ["Microsoft.Xna.Framework.Content.Texture2DReader"],
          varint(1) + texture_data(width, height, colour * (width * height)))


def sound(name):
    rate, samples = 22050, 2205
    fmt = struct.pack("<HHIIHHH", 1, 1, rate, rate * 2, 2, 16, 0)
    write(name, ["Microsoft.Xna.Framework.Content.SoundEffectReader"],
          varint(1) + i32(len(fmt)) + fmt + i32(samples * 2) + bytes(samples * 2) + i32(0, samples, 100))


GLSL = b"""#ifdef GL_ES
precision mediump float;
#endif
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
"""
FLOATS = ["spritesheet_offset_x", "spritesheet_offset_y", "spritesheet_width", "spritesheet_height",
          "frame_number_x", "frame_number_y", "scroll"]


def effect(name):
    mgfx = b"MGFX" + bytes([10, 0]) + i32(1) + i32(0)
    # one pixel shader; its sampler reads slot 0, where SpriteBatch puts the sprite
    mgfx += i32(1) + b"\x00" + i32(len(GLSL)) + GLSL + b"\x01" + bytes([0, 0, 0, 0]) + string("ps_s0") + b"\x00"
    mgfx += b"\x00\x00"
    mgfx += i32(1 + len(FLOATS))
    mgfx += bytes([3, 7]) + string("jam_texture") + string("") + i32(0) + bytes([0, 0]) + i32(0, 0)
    for p in FLOATS:
        mgfx += bytes([0, 3]) + string(p) + string("") + i32(0) + bytes([1, 1]) + i32(0, 0) + struct.pack("<f", 0)
    mgfx += i32(1) + string("Technique1") + i32(0) + i32(1) + string("P0") + i32(0) + i32(-1, 0) + b"\x00\x00\x00"
    mgfx += b"MGFX"
    write(name, ["Microsoft.Xna.Framework.Content.EffectReader"], varint(1) + i32(len(mgfx)) + mgfx)


# 3x5 glyphs, one octal digit a row (4 = left pixel); lowercase letters share the capitals
GLYPHS = {
    "A": "25755", "B": "65656", "C": "34443", "D": "65556", "E": "74647", "F": "74644", "G": "34553",
    "H": "55755", "I": "72227", "J": "11152", "K": "55655", "L": "44447", "M": "57755", "N": "65555",
    "O": "25552", "P": "65644", "Q": "25563", "R": "65655", "S": "34216", "T": "72222", "U": "55557",
    "V": "55552", "W": "55775", "X": "55255", "Y": "55222", "Z": "71247", "0": "75557", "1": "26227",
    "2": "61247", "3": "61216", "4": "55711", "5": "74616", "6": "34757", "7": "71222", "8": "75757",
    "9": "75716", " ": "00000", ".": "00002", ",": "00024", ":": "02020", "!": "22202", "?": "61202",
    "-": "00700", "'": "22000", "/": "11244", "(": "12221", ")": "42224", "+": "02720", "%": "51245",
    "=": "07070",
}


def font(name):
    shapes = list(GLYPHS.items())
    width = 4 * len(shapes)
    pixels = bytearray(width * 5 * 4)
    for g, (_, rows) in enumerate(shapes):
        for y, row in enumerate(rows):
            for x in range(3):
                if int(row) >> (2 - x) & 1:
                    at = (y * width + g * 4 + x) * 4
                    pixels[at:at + 4] = b"\xff\xff\xff\xff"
    chars = sorted([(c, g) for g, (c, _) in enumerate(shapes)] +
                   [(c.lower(), g) for g, (c, _) in enumerate(shapes) if c.isalpha()])
    rect_list = lambda rects: varint(3) + i32(len(rects)) + b"".join(i32(*r) for r in rects)
    body = varint(1) + varint(2) + texture_data(width, 5, bytes(pixels))
    body += rect_list([(g * 4, 0, 3, 5) for _, g in chars])
    body += rect_list([(0, 0, 3, 5) for _ in chars])
    body += varint(5) + i32(len(chars)) + b"".join(c.encode() for c, _ in chars)
    body += i32(6) + struct.pack("<f", 0)
    body += varint(7) + i32(len(chars)) + struct.pack("<3f", 0, 3, 1) * len(chars)
    body += b"\x01" + b" "
    write(name, ["Microsoft.Xna.Framework.Content.SpriteFontReader",
                 "Microsoft.Xna.Framework.Content.Texture2DReader",
                 "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]",
                 "Microsoft.Xna.Framework.Content.RectangleReader",
                 "Microsoft.Xna.Framework.Content.ListReader`1[[System.Char, System.Private.CoreLib]]",
                 "Microsoft.Xna.Framework.Content.CharReader",
                 "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Vector3, MonoGame.Framework]]",
                 "Microsoft.Xna.Framework.Content.Vector3Reader"], body)


code = "".join(open(f, encoding="utf-8").read() for f in glob.glob(os.path.join(SRC, "*.cs")))
sheets = {}
for frames, width, height, name in re.findall(
        r'new Sprite\((\d+), (\d+), (\d+), [^,]+, Content\.Load<Texture2D>\("([^"]+)"\)', code):
    sheets[name] = (int(frames) * int(width), int(height))
for name in re.findall(r'Content\.Load<Texture2D>\("([^"]+)"\)', code):
    texture(name, *sheets.get(name, (SINGLE, SINGLE)))
for i in range(MASKS):
    texture("masks/mask%d" % i, 40, 40)
for name in set(re.findall(r'Content\.Load<SoundEffect>\("([^"]+)"\)', code)):
    sound(name)
for name in re.findall(r'Content\.Load<Effect>\("([^"]+)"\)', code):
    effect(name)
for name in re.findall(r'Content\.Load<SpriteFont>\("([^"]+)"\)', code):
    font(name)
