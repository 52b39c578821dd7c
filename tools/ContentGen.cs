// Writes the content that MonoGame's content builder (mgcb) can't build on these machines, in the
// binary formats that MonoGame 3.8.3's readers take: the song "how it begins" (an .xnb naming a
// silent Ogg Vorbis file beside it) and the XACT files googlysound.xgs, "Wave Bank.xwb" and
// "Sound Bank.xsb", with a short silent wave for each cue the game plays. Run by
// Content/Content.targets as an MSBuild inline task.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Build.Utilities;

public class ContentGen : Task
{
    /// <summary>
    /// Where the files go: the XACT files at its root (the game names them bare), the song in its
    /// Content folder.
    /// </summary>
    public string OutputDir { get; set; }

    /// <summary>
    /// Every cue the game plays (Sound.Play).
    /// </summary>
    static readonly string[] Cues = { "Click", "Jump", "Tada", "Woosh", "help1", "help2", "lavaDeath", "poof", "pop", "swish" };

    const int SampleRate = 22050;

    public override bool Execute()
    {
        Directory.CreateDirectory(Path.Combine(OutputDir, "Content"));
        WriteSong(Path.Combine(OutputDir, "Content", "how it begins"));
        File.WriteAllBytes(Path.Combine(OutputDir, "googlysound.xgs"), Xgs());
        File.WriteAllBytes(Path.Combine(OutputDir, "Wave Bank.xwb"), Xwb());
        File.WriteAllBytes(Path.Combine(OutputDir, "Sound Bank.xsb"), Xsb());
        return true;
    }

    #region Song

    /// <summary>
    /// A Song .xnb as SongReader reads it (the file name of the music, relative to the .xnb, and
    /// its length in milliseconds), and the music itself: one second of silence.
    /// </summary>
    static void WriteSong(string path)
    {
        const int packets = SampleRate / 128 + 1;
        File.WriteAllBytes(path + ".ogg", SilentOgg(packets));

        var body = new MemoryStream();
        var w = new BinaryWriter(body);
        w.Write((byte)2);
        w.Write("Microsoft.Xna.Framework.Content.SongReader");
        w.Write(0);
        w.Write("Microsoft.Xna.Framework.Content.Int32Reader");
        w.Write(0);
        w.Write((byte)0);                           // shared resources
        w.Write((byte)1);                           // the song, read by reader 1
        w.Write(Path.GetFileName(path) + ".ogg");
        w.Write((byte)2);                           // its duration, read by reader 2
        w.Write((packets - 1) * 128 * 1000 / SampleRate);
        w.Flush();

        var xnb = new MemoryStream();
        var x = new BinaryWriter(xnb);
        x.Write(Encoding.ASCII.GetBytes("XNBd"));   // DesktopGL
        x.Write((byte)5);                           // format version
        x.Write((byte)0);                           // flags: uncompressed
        x.Write(10 + (int)body.Length);
        x.Write(body.ToArray());
        File.WriteAllBytes(path + ".xnb", xnb.ToArray());
    }

    /// <summary>
    /// An Ogg Vorbis stream, mono, whose every audio packet marks its one channel unused, so it
    /// decodes to silence: short blocks of 256 samples, 128 samples a packet after the first.
    /// </summary>
    static byte[] SilentOgg(int packets)
    {
        var ident = new MemoryStream();
        var w = new BinaryWriter(ident);
        w.Write((byte)1);
        w.Write(Encoding.ASCII.GetBytes("vorbis"));
        w.Write(0);                                 // version
        w.Write((byte)1);                           // channels
        w.Write(SampleRate);
        w.Write(0);                                 // bitrates: maximum, nominal, minimum
        w.Write(0);
        w.Write(0);
        w.Write((byte)0xB8);                        // block sizes 256 and 2048
        w.Write((byte)1);                           // framing

        var comment = new MemoryStream();
        w = new BinaryWriter(comment);
        w.Write((byte)3);
        w.Write(Encoding.ASCII.GetBytes("vorbis"));
        w.Write(0);                                 // vendor string length
        w.Write(0);                                 // comments
        w.Write((byte)1);                           // framing

        var setup = new Bits();
        setup.Bytes(5, 'v', 'o', 'r', 'b', 'i', 's');
        setup.Put(0, 8);                            // one codebook:
        setup.Put(0x564342, 24);                    //   sync
        setup.Put(1, 16);                           //   dimensions
        setup.Put(2, 24);                           //   entries
        setup.Put(0, 1);                            //   not ordered
        setup.Put(0, 1);                            //   not sparse
        setup.Put(0, 5);                            //   both entries one bit long
        setup.Put(0, 5);
        setup.Put(0, 4);                            //   no lookup
        setup.Put(0, 6);                            // one time-domain transform,
        setup.Put(0, 16);                           //   a placeholder
        setup.Put(0, 6);                            // one floor:
        setup.Put(1, 16);                           //   type 1
        setup.Put(0, 5);                            //   no partitions
        setup.Put(0, 2);                            //   multiplier 1
        setup.Put(7, 4);                            //   range bits
        setup.Put(0, 6);                            // one residue:
        setup.Put(0, 16);                           //   type 0
        setup.Put(0, 24);                           //   begin
        setup.Put(0, 24);                           //   end
        setup.Put(31, 24);                          //   partition size 32
        setup.Put(0, 6);                            //   one classification
        setup.Put(0, 8);                            //   class book
        setup.Put(0, 3);                            //   no cascade
        setup.Put(0, 1);
        setup.Put(0, 6);                            // one mapping:
        setup.Put(0, 16);                           //   type 0
        setup.Put(0, 1);                            //   one submap
        setup.Put(0, 1);                            //   no coupling
        setup.Put(0, 2);                            //   reserved
        setup.Put(0, 8);                            //   submap: unused time index,
        setup.Put(0, 8);                            //   floor
        setup.Put(0, 8);                            //   residue
        setup.Put(0, 6);                            // one mode:
        setup.Put(0, 1);                            //   short blocks
        setup.Put(0, 16);                           //   window type
        setup.Put(0, 16);                           //   transform type
        setup.Put(0, 8);                            //   mapping
        setup.Put(1, 1);                            // framing

        // An audio packet: type 0 (audio), then for the one channel "floor unused"; the mode
        // number takes no bits with one mode.
        var audio = new byte[] { 0 };

        var ogg = new MemoryStream();
        int sequence = 0;
        OggPage(ogg, 2, 0, sequence++, ident.ToArray());
        OggPage(ogg, 0, 0, sequence++, comment.ToArray(), setup.ToArray());
        for (int first = 0; first < packets; first += 255)
        {
            int count = Math.Min(255, packets - first);
            var page = new byte[count][];
            for (int i = 0; i < count; i++)
            {
                page[i] = audio;
            }
            int last = first + count - 1;
            OggPage(ogg, (byte)(last == packets - 1 ? 4 : 0), last * 128L, sequence++, page);
        }
        return ogg.ToArray();
    }

    /// <summary>
    /// Writes one Ogg page holding whole packets, each shorter than 255 bytes.
    /// </summary>
    static void OggPage(Stream ogg, byte type, long granule, int sequence, params byte[][] packets)
    {
        var page = new MemoryStream();
        var w = new BinaryWriter(page);
        w.Write(Encoding.ASCII.GetBytes("OggS"));
        w.Write((byte)0);                           // version
        w.Write(type);                              // 2: first page, 4: last page
        w.Write(granule);
        w.Write(1);                                 // stream serial number
        w.Write(sequence);
        w.Write(0);                                 // checksum, set below
        w.Write((byte)packets.Length);
        foreach (var packet in packets)
        {
            w.Write((byte)packet.Length);
        }
        foreach (var packet in packets)
        {
            w.Write(packet);
        }
        var bytes = page.ToArray();

        uint crc = 0;
        foreach (var b in bytes)
        {
            crc ^= (uint)b << 24;
            for (int i = 0; i < 8; i++)
            {
                crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
            }
        }
        BitConverter.GetBytes(crc).CopyTo(bytes, 22);
        ogg.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Vorbis packs its fields from the lowest bit of each byte up.
    /// </summary>
    class Bits
    {
        readonly List<byte> bytes = new List<byte>();
        int used = 8;

        public void Bytes(params int[] values)
        {
            foreach (var v in values)
            {
                Put(v, 8);
            }
        }

        public void Put(int value, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (used == 8)
                {
                    bytes.Add(0);
                    used = 0;
                }
                bytes[bytes.Count - 1] |= (byte)(((value >> i) & 1) << used++);
            }
        }

        public byte[] ToArray()
        {
            return bytes.ToArray();
        }
    }

    #endregion

    #region XACT

    /// <summary>
    /// The engine settings: one category, "Default" (Sound.Initialize sets its volume), no
    /// variables, curves or effects.
    /// </summary>
    static byte[] Xgs()
    {
        const int categories = 77, names = categories + 10, end = names + 8;
        var s = new MemoryStream();
        var w = new BinaryWriter(s);
        w.Write(Encoding.ASCII.GetBytes("XGSF"));
        w.Write((ushort)0);                         // tool version
        w.Write((ushort)42);                        // format version
        w.Write((ushort)0);                         // checksum
        w.Write(0L);                                // last modified
        w.Write((byte)3);                           // platform
        w.Write((ushort)1);                         // categories
        w.Write((ushort)0);                         // variables
        w.Write((ushort)0);
        w.Write((ushort)0);
        w.Write((ushort)0);                         // curves
        w.Write((ushort)0);                         // effect presets
        w.Write((ushort)0);                         // effect parameters
        w.Write(categories);                        // categories offset
        w.Write(end);                               // variables offset
        w.Write(0);
        w.Write(0);                                 // category name index offset
        w.Write(0);
        w.Write(0);                                 // variable name index offset
        w.Write(names);                             // category names offset
        w.Write(end);                               // variable names offset
        w.Write(0);                                 // curves offset
        w.Write(0);                                 // effect presets offset
        w.Write(0);                                 // effect parameters offset

        w.Write((byte)0xFF);                        // Default: no instance limit,
        w.Write((ushort)0);                         //   no fade in,
        w.Write((ushort)0);                         //   no fade out,
        w.Write((byte)0);                           //   instance behaviour
        w.Write((ushort)0);
        w.Write((byte)0xB4);                        //   volume 0 dB
        w.Write((byte)2);                           //   public

        w.Write(Encoding.ASCII.GetBytes("Default\0"));
        return s.ToArray();
    }

    /// <summary>
    /// The wave bank "Wave Bank": one wave per cue, each a tenth of a second of silence, 16-bit
    /// mono PCM, kept in memory.
    /// </summary>
    static byte[] Xwb()
    {
        const int samples = SampleRate / 10, length = samples * 2;
        const int bank = 52, entries = bank + 96;
        int waves = entries + Cues.Length * 24;
        var s = new MemoryStream();
        var w = new BinaryWriter(s);
        w.Write(Encoding.ASCII.GetBytes("WBND"));
        w.Write(44);                                // version
        w.Write(44);                                // header version
        w.Write(bank);                              // segments: bank data,
        w.Write(96);
        w.Write(entries);                           //   entry metadata,
        w.Write(Cues.Length * 24);
        w.Write(0);                                 //   seek tables,
        w.Write(0);
        w.Write(0);                                 //   entry names,
        w.Write(0);
        w.Write(waves);                             //   wave data
        w.Write(Cues.Length * length);

        w.Write(0);                                 // flags: in memory, no names
        w.Write(Cues.Length);
        w.Write(Encoding.ASCII.GetBytes("Wave Bank".PadRight(64, '\0')));
        w.Write(24);                                // entry metadata size
        w.Write(64);                                // entry name size
        w.Write(4);                                 // alignment
        w.Write(0);                                 // compact format
        w.Write(0L);                                // build time

        // Format: PCM (bits 0-1), 1 channel (2-4), rate (5-22), block align 2 (23-30), 16-bit.
        int format = 0 | 1 << 2 | SampleRate << 5 | 2 << 23 | 1 << 31;
        for (int i = 0; i < Cues.Length; i++)
        {
            w.Write(samples << 4);                  // duration, flags
            w.Write(format);
            w.Write(i * length);                    // play region offset
            w.Write(length);                        // and length
            w.Write(0);                             // loop start
            w.Write(0);                             // loop length
        }
        w.Write(new byte[Cues.Length * length]);
        return s.ToArray();
    }

    /// <summary>
    /// The sound bank "Sound Bank": one simple cue per name, each playing its own wave of
    /// "Wave Bank" in the Default category.
    /// </summary>
    static byte[] Xsb()
    {
        var cueNames = new MemoryStream();
        foreach (var cue in Cues)
        {
            var bytes = Encoding.ASCII.GetBytes(cue + "\0");
            cueNames.Write(bytes, 0, bytes.Length);
        }
        const int waveBankNames = 138, cues = waveBankNames + 64;
        int sounds = cues + Cues.Length * 5;
        int names = sounds + Cues.Length * 12;

        var s = new MemoryStream();
        var w = new BinaryWriter(s);
        w.Write(Encoding.ASCII.GetBytes("SDBK"));
        w.Write((ushort)0);                         // tool version
        w.Write((ushort)43);                        // format version
        w.Write((ushort)0);                         // checksum
        w.Write(0L);                                // last modified
        w.Write((byte)3);                           // platform
        w.Write((ushort)Cues.Length);               // simple cues
        w.Write((ushort)0);                         // complex cues
        w.Write((ushort)0);
        w.Write((ushort)Cues.Length);               // all cues
        w.Write((byte)1);                           // wave banks
        w.Write((ushort)Cues.Length);               // sounds
        w.Write((ushort)cueNames.Length);
        w.Write((ushort)0);
        w.Write(cues);                              // simple cues offset
        w.Write(0);                                 // complex cues offset
        w.Write(names);                             // cue names offset
        w.Write(0);
        w.Write(0);                                 // variation tables offset
        w.Write(0);
        w.Write(waveBankNames);                     // wave bank names offset
        w.Write(0);                                 // cue name hash table offset
        w.Write(0);                                 // cue name hash values offset
        w.Write(sounds);                            // sounds offset
        w.Write(Encoding.ASCII.GetBytes("Sound Bank".PadRight(64, '\0')));

        w.Write(Encoding.ASCII.GetBytes("Wave Bank".PadRight(64, '\0')));
        for (int i = 0; i < Cues.Length; i++)
        {
            w.Write((byte)0);                       // flags
            w.Write(sounds + i * 12);               // its sound
        }
        for (int i = 0; i < Cues.Length; i++)
        {
            w.Write((byte)0);                       // simple: one wave
            w.Write((ushort)0);                     // category Default
            w.Write((byte)0xB4);                    // volume 0 dB
            w.Write((short)0);                      // pitch
            w.Write((byte)0);                       // priority
            w.Write((ushort)0);                     // filter
            w.Write((ushort)i);                     // wave
            w.Write((byte)0);                       // in wave bank 0
        }
        w.Write(cueNames.ToArray());
        return s.ToArray();
    }

    #endregion
}
