# Stands in for the XACT build tool, which turned the game's XACT project into the global settings,
# wave bank and sound bank files that AudioManager opens. MonoGame has no XACT build step, so this
# writes the three files directly: every cue the game can ask for (each value of AudioManager's
# sound dictionary, read from src/AudioManager.cs, plus the background music cue), all playing one
# short silent wave from an in-memory wave bank.
#
# Usage: python3 stubs/XactBuild/xactbuild.py <output folder>
# Writes PongAudio.xgs, WaveBank.xwb and SoundBank.xsb into the output folder.

import os
import re
import struct
import sys

ROOT = os.path.normpath(os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", ".."))
AUDIO_MANAGER = os.path.join(ROOT, "src", "AudioManager.cs")

# Cues played by name rather than through the sound dictionary (AudioManager.PlayBGM).
MUSIC_CUES = ["bgm_gameplay"]

WAVE_BANK_NAME = "WaveBank"
SOUND_BANK_NAME = "SoundBank"

# Categories: index 1 holds the sound effects, index 2 the music.
CATEGORIES = ["Global", "Default", "Music"]
DEFAULT_CATEGORY = 1
MUSIC_CATEGORY = 2

# Cue-instance variables read by Cue.Apply3D (flags: 1 public, 4 per-cue instance).
FLT_MAX = 3.402823466e38
VARIABLES = [
    ("Distance", 0x05, 0.0, 0.0, FLT_MAX),
    ("OrientationAngle", 0x05, 0.0, -180.0, 180.0),
]

VOLUME_0DB = 0xB4
SAMPLE_RATE = 22050
SAMPLE_COUNT = SAMPLE_RATE // 10  # 0.1 s of 16-bit mono silence


def effect_cues():
    """Every distinct value of AudioManager's sound dictionary, in order of first appearance."""
    with open(AUDIO_MANAGER, encoding="utf-8") as f:
        source = f.read()
    cues = []
    for cue in re.findall(r'soundDictionary\.Add\(\s*"[^"]*"\s*,\s*"([^"]*)"\s*\)', source):
        if cue not in cues:
            cues.append(cue)
    return cues


def fixed_name(name, size=64):
    data = name.encode("ascii")
    return data + b"\0" * (size - len(data))


def build_settings():
    """Global settings (.xgs): categories and the cue-instance variables, no RPC curves or DSP."""
    header_size = 77
    categories = b""
    for index in range(len(CATEGORIES)):
        # maxInstances (0xFF: no limit), fade in/out ms, instance flags, parent (Global has none),
        # volume, visibility (public)
        parent = 0xFFFF if index == 0 else 0
        categories += struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, parent, VOLUME_0DB, 0x02)
    variables = b""
    for _, flags, init, low, high in VARIABLES:
        variables += struct.pack("<Bfff", flags, init, low, high)
    category_names = b"".join(name.encode("ascii") + b"\0" for name in CATEGORIES)
    variable_names = b"".join(v[0].encode("ascii") + b"\0" for v in VARIABLES)

    categories_offset = header_size
    variables_offset = categories_offset + len(categories)
    category_names_offset = variables_offset + len(variables)
    variable_names_offset = category_names_offset + len(category_names)

    header = struct.pack("<IHHHIIB", 0x46534758, 0, 42, 0, 0, 0, 1)
    header += struct.pack("<HHHHHHH", len(CATEGORIES), len(VARIABLES), 0, 0, 0, 0, 0)
    header += struct.pack("<IIIIIIIIIII",
                          categories_offset, variables_offset, 0, 0, 0, 0,
                          category_names_offset, variable_names_offset, 0, 0, 0)
    assert len(header) == header_size
    return header + categories + variables + category_names + variable_names


def build_wave_bank():
    """In-memory wave bank (.xwb) holding one silent 16-bit mono PCM wave."""
    wave = b"\0" * (SAMPLE_COUNT * 2)
    header_size = 4 + 4 + 4 + 5 * 8
    bank_data = struct.pack("<ii", 0, 1) + fixed_name(WAVE_BANK_NAME) + struct.pack("<iiiQ", 24, 64, 4, 0)
    # Mini format: codec 0 (PCM), 1 channel, sample rate, block align 2, bit 31 = 16-bit samples.
    mini_format = 0 | (1 << 2) | (SAMPLE_RATE << 5) | (2 << 23) | (1 << 31)
    entry = struct.pack("<IIiiii", SAMPLE_COUNT << 4, mini_format, 0, len(wave), 0, 0)

    bank_data_offset = header_size
    entry_offset = bank_data_offset + len(bank_data)
    wave_offset = entry_offset + len(entry)

    header = b"WBND" + struct.pack("<ii", 46, 44)
    header += struct.pack("<ii", bank_data_offset, len(bank_data))
    header += struct.pack("<ii", entry_offset, len(entry))
    header += struct.pack("<ii", 0, 0)  # seek tables
    header += struct.pack("<ii", 0, 0)  # entry names
    header += struct.pack("<ii", wave_offset, len(wave))
    return header + bank_data + entry + wave


def build_sound_bank(cues):
    """Sound bank (.xsb): one simple cue per name, each playing track 0 of the wave bank."""
    header_size = 74
    names = [name for name, _ in cues]
    cue_names = b"".join(name.encode("ascii") + b"\0" for name in names)

    wave_bank_names_offset = header_size + 64
    sounds_offset = wave_bank_names_offset + 64
    # One simple sound per category used: flags, category, volume, pitch, priority, filter, track, wave bank.
    used_categories = []
    for _, category in cues:
        if category not in used_categories:
            used_categories.append(category)
    sounds = b""
    sound_offsets = {}
    for category in used_categories:
        sound_offsets[category] = sounds_offset + len(sounds)
        sounds += struct.pack("<BHBhBHHB", 0, category, VOLUME_0DB, 0, 0, 0, 0, 0)
    simple_cues_offset = sounds_offset + len(sounds)
    simple_cues = b"".join(struct.pack("<BI", 0, sound_offsets[category]) for _, category in cues)
    cue_names_offset = simple_cues_offset + len(simple_cues)

    header = struct.pack("<IHHHIIB", 0x4B424453, 0, 43, 0, 0, 0, 1)
    header += struct.pack("<HHHHBHHH", len(cues), 0, 0, len(cues), 1, len(used_categories), len(cue_names), 0)
    header += struct.pack("<IIIIIIIIII",
                          simple_cues_offset, 0xFFFFFFFF, cue_names_offset, 0xFFFFFFFF, 0xFFFFFFFF,
                          0xFFFFFFFF, wave_bank_names_offset, 0xFFFFFFFF, 0xFFFFFFFF, sounds_offset)
    assert len(header) == header_size
    return header + fixed_name(SOUND_BANK_NAME) + fixed_name(WAVE_BANK_NAME) + sounds + simple_cues + cue_names


def main():
    out_dir = sys.argv[1]
    os.makedirs(out_dir, exist_ok=True)
    cues = [(name, DEFAULT_CATEGORY) for name in effect_cues()]
    cues += [(name, MUSIC_CATEGORY) for name in MUSIC_CUES]
    files = {
        "PongAudio.xgs": build_settings(),
        "WaveBank.xwb": build_wave_bank(),
        "SoundBank.xsb": build_sound_bank(cues),
    }
    for name, data in files.items():
        with open(os.path.join(out_dir, name), "wb") as f:
            f.write(data)
    print("xactbuild: {0} cues written to {1}".format(len(cues), out_dir))


if __name__ == "__main__":
    main()
