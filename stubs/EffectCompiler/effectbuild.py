# Stands in for the MonoGame effect compiler (MGFXC, run by the content build's EffectProcessor),
# which needs Wine here and so cannot run. Instead of compiling an .fx file, this packs a
# hand-written GLSL vertex and pixel shader into a compiled effect .xnb in MonoGame's MGFX format
# (version 10, OpenGL profile), which MonoGame's own EffectReader loads.
#
# Usage: python3 effectbuild.py <vertex shader .glsl> <pixel shader .glsl> <output .xnb>
#
# The parameters, samplers and vertex attributes are declared in the GLSL files themselves, in
# comment lines starting with "//!":
#   //! technique <name>                            the effect's single technique (one pass)
#   //! param <name> <type> <register>              type float, float2, float3, float4 or float4x4;
#                                                   register = vec4 index in this stage's
#                                                   vs_uniforms_vec4 / ps_uniforms_vec4 array
#   //! texture <name> <sampler uniform> <clamp|wrap>   a Texture2D parameter and its sampler
#   //! attribute <glsl name> <VertexElementUsage> <usage index>
# A parameter declared in both files is one effect parameter.

import hashlib
import struct
import sys

# MonoGame enum values.
CLASS_SCALAR, CLASS_VECTOR, CLASS_MATRIX, CLASS_OBJECT = 0, 1, 2, 3
TYPE_SINGLE, TYPE_TEXTURE2D = 3, 7
USAGES = {"Position": 0, "Color": 1, "TextureCoordinate": 2, "Normal": 3, "Binormal": 4,
          "Tangent": 5, "BlendIndices": 6, "BlendWeight": 7, "Depth": 8, "Fog": 9,
          "PointSize": 10, "Sample": 11, "TessellateFactor": 12}
ADDRESS_MODES = {"wrap": 0, "clamp": 1, "mirror": 2}
# (class, rows, columns) per declared type.
PARAM_TYPES = {"float": (CLASS_SCALAR, 1, 1), "float2": (CLASS_VECTOR, 1, 2),
               "float3": (CLASS_VECTOR, 1, 3), "float4": (CLASS_VECTOR, 1, 4),
               "float4x4": (CLASS_MATRIX, 4, 4)}

MGFX_VERSION = 10
PROFILE_OPENGL = 0
READER_NAME = "Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework"


def string(text):
    """A .NET BinaryWriter string: 7-bit encoded byte length, then UTF-8."""
    data = text.encode("utf-8")
    return uleb(len(data)) + data


def uleb(value):
    out = bytearray()
    while True:
        byte = value & 0x7F
        value >>= 7
        if value:
            out.append(byte | 0x80)
        else:
            out.append(byte)
            return bytes(out)


class Shader:
    def __init__(self, path, is_vertex):
        with open(path, "r", encoding="ascii") as f:
            self.code = f.read()
        self.is_vertex = is_vertex
        self.params = []      # (name, type, register)
        self.textures = []    # (name, sampler uniform, address mode)
        self.attributes = []  # (glsl name, usage, index)
        self.technique = None
        for line in self.code.splitlines():
            line = line.strip()
            if not line.startswith("//!"):
                continue
            words = line[3:].split()
            if words[0] == "technique":
                self.technique = words[1]
            elif words[0] == "param":
                self.params.append((words[1], words[2], int(words[3])))
            elif words[0] == "texture":
                self.textures.append((words[1], words[2], words[3]))
            elif words[0] == "attribute":
                self.attributes.append((words[1], USAGES[words[2]], int(words[3])))
            else:
                raise SystemExit("%s: unknown declaration '%s'" % (path, line))

    @property
    def uniform_array(self):
        return "vs_uniforms_vec4" if self.is_vertex else "ps_uniforms_vec4"


def build_effect(vertex, pixel):
    shaders = [vertex, pixel]

    # Effect parameters, in order of first declaration.
    parameters = []  # (name, class, type, rows, columns)
    index_of = {}
    for shader in shaders:
        for name, kind, _ in shader.params:
            if name not in index_of:
                index_of[name] = len(parameters)
                cls, rows, cols = PARAM_TYPES[kind]
                parameters.append((name, cls, TYPE_SINGLE, rows, cols))
        for name, _, _ in shader.textures:
            if name not in index_of:
                index_of[name] = len(parameters)
                parameters.append((name, CLASS_OBJECT, TYPE_TEXTURE2D, 0, 0))

    # One constant buffer per stage that has uniforms.
    cbuffers = []
    cbuffer_of = {}
    for shader in shaders:
        if not shader.params:
            continue
        registers = max(reg + PARAM_TYPES[kind][1] for _, kind, reg in shader.params)
        entries = [(index_of[name], reg * 16) for name, _, reg in shader.params]
        cbuffer_of[shader] = len(cbuffers)
        cbuffers.append((shader.uniform_array, registers * 16, entries))

    body = bytearray()
    body += struct.pack("<i", len(cbuffers))
    for name, size, entries in cbuffers:
        body += string(name) + struct.pack("<hi", size, len(entries))
        for index, offset in entries:
            body += struct.pack("<iH", index, offset)

    body += struct.pack("<i", len(shaders))
    for shader in shaders:
        code = shader.code.encode("ascii")
        body += struct.pack("<?i", shader.is_vertex, len(code)) + code
        body += struct.pack("<B", len(shader.textures))
        for slot, (name, sampler, address) in enumerate(shader.textures):
            mode = ADDRESS_MODES[address]
            # type 2D, texture slot, sampler slot, then the sampler state: address U/V/W, border
            # colour, linear filter, max anisotropy, max mip level, mip bias.
            body += struct.pack("<BBB?", 0, slot, slot, True)
            body += struct.pack("<BBB4BBiif", mode, mode, mode, 0, 0, 0, 0, 0, 4, 0, 0.0)
            body += string(sampler) + struct.pack("<B", index_of[name])
        if shader in cbuffer_of:
            body += struct.pack("<BB", 1, cbuffer_of[shader])
        else:
            body += struct.pack("<B", 0)
        body += struct.pack("<B", len(shader.attributes))
        for name, usage, index in shader.attributes:
            body += string(name) + struct.pack("<BBh", usage, index, 0)

    body += struct.pack("<i", len(parameters))
    for name, cls, ptype, rows, cols in parameters:
        body += struct.pack("<BB", cls, ptype) + string(name) + string("")
        body += struct.pack("<iBBii", 0, rows, cols, 0, 0)
        if ptype == TYPE_SINGLE:
            body += struct.pack("<%df" % (rows * cols), *([0.0] * (rows * cols)))

    technique = vertex.technique or pixel.technique
    body += struct.pack("<i", 1) + string(technique) + struct.pack("<ii", 0, 1)
    # One pass: name, no annotations, vertex shader 0, pixel shader 1, no blend, depth or
    # rasterizer state.
    body += string("P0") + struct.pack("<iii???", 0, 0, 1, False, False, False)

    # The effect key is MonoGame's cache key for the effect: distinct effects need distinct keys.
    key = struct.unpack("<i", hashlib.md5(bytes(body)).digest()[:4])[0]
    return b"MGFX" + struct.pack("<BBi", MGFX_VERSION, PROFILE_OPENGL, key) + bytes(body) + b"MGFX"


def build_xnb(effect):
    content = bytearray()
    content += uleb(1) + string(READER_NAME) + struct.pack("<i", 0)
    content += uleb(0)  # shared resources
    content += uleb(1)  # the object's reader: index 1 in the list above
    content += struct.pack("<i", len(effect)) + effect
    header_size = 3 + 1 + 1 + 1 + 4
    return b"XNB" + struct.pack("<cBBI", b"d", 5, 0, header_size + len(content)) + bytes(content)


def main(argv):
    if len(argv) != 4:
        raise SystemExit("usage: effectbuild.py <vertex .glsl> <pixel .glsl> <output .xnb>")
    vertex = Shader(argv[1], True)
    pixel = Shader(argv[2], False)
    data = build_xnb(build_effect(vertex, pixel))
    with open(argv[3], "wb") as f:
        f.write(data)


if __name__ == "__main__":
    main(sys.argv)
