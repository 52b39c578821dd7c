// Writes the content that MonoGame's content builder (mgcb) can't build on these machines, in the
// binary formats that MonoGame 3.8.3's readers take: the song "how it begins" (an .xnb naming a
// silent Ogg Vorbis file beside it), the XACT files googlysound.xgs, "Wave Bank.xwb" and
// "Sound Bank.xsb", with a short silent wave for each cue the game plays, the models
// (Meshes\<name>: a cube or a sphere drawn by BasicEffect), the instanced models (Meshes\<name>:
// a cube with its own effect) and Effects\FurEffect, whose shaders are GLSL. Run by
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

    /// <summary>
    /// The models (AssetManager.GetModel: the names the Level's Create methods, Player and
    /// Splitter give the objects), drawn as a cube or as a sphere.
    /// </summary>
    static readonly string[] CubeModels = { "Cube", "newbush" };
    static readonly string[] SphereModels = { "SphereHighPoly", "spherehighPoly", "SphereLowPoly" };

    /// <summary>
    /// The instanced models (AssetManager.GetInstModel: InstancedModelManager, and the model
    /// strings the Level's Create methods and StaticInstance give the scenery), each a cube.
    /// </summary>
    static readonly string[] InstancedModels =
    {
        "cats", "ridged_square", "bush1", "bush2", "bush3", "rock1", "rock2", "rock3",
        "snowman1", "snowman2", "tree1", "tree2", "tree3", "icicle1", "icicle2", "icicle3"
    };

    const int SampleRate = 22050;

    public override bool Execute()
    {
        Directory.CreateDirectory(Path.Combine(OutputDir, "Content"));
        WriteSong(Path.Combine(OutputDir, "Content", "how it begins"));
        File.WriteAllBytes(Path.Combine(OutputDir, "googlysound.xgs"), Xgs());
        File.WriteAllBytes(Path.Combine(OutputDir, "Wave Bank.xwb"), Xwb());
        File.WriteAllBytes(Path.Combine(OutputDir, "Sound Bank.xsb"), Xsb());

        string meshes = Path.Combine(OutputDir, "Content", "Meshes");
        Directory.CreateDirectory(meshes);
        foreach (var name in CubeModels)
        {
            File.WriteAllBytes(Path.Combine(meshes, name + ".xnb"), ModelXnb(Cube(2)));
        }
        foreach (var name in SphereModels)
        {
            File.WriteAllBytes(Path.Combine(meshes, name + ".xnb"), ModelXnb(Sphere(2)));
        }
        foreach (var name in InstancedModels)
        {
            File.WriteAllBytes(Path.Combine(meshes, name + ".xnb"), InstancedModelXnb(Cube(0.27f)));
        }

        string effects = Path.Combine(OutputDir, "Content", "Effects");
        Directory.CreateDirectory(effects);
        var fur = FurEffect();
        var content = new MemoryStream();
        var w = new BinaryWriter(content);
        w.Write((byte)1);                           // the effect, read by reader 1
        w.Write(fur.Length);
        w.Write(fur);
        File.WriteAllBytes(Path.Combine(effects, "FurEffect.xnb"), Xnb(new[] { Reader + "EffectReader" }, 0, content.ToArray()));
        return true;
    }

    /// <summary>
    /// Writes an .xnb for DesktopGL, uncompressed: its type readers (each version 0), the count
    /// of shared resources, then the content (the asset, then its shared resources).
    /// </summary>
    static byte[] Xnb(string[] readers, int sharedResources, byte[] content)
    {
        var body = new MemoryStream();
        var w = new BinaryWriter(body);
        w.Write((byte)readers.Length);
        foreach (var reader in readers)
        {
            w.Write(reader);
            w.Write(0);
        }
        w.Write((byte)sharedResources);
        w.Write(content);
        w.Flush();

        var xnb = new MemoryStream();
        var x = new BinaryWriter(xnb);
        x.Write(Encoding.ASCII.GetBytes("XNBd"));   // DesktopGL
        x.Write((byte)5);                           // format version
        x.Write((byte)0);                           // flags: uncompressed
        x.Write(10 + (int)body.Length);
        x.Write(body.ToArray());
        return xnb.ToArray();
    }

    // The namespace of MonoGame's type readers.
    const string Reader = "Microsoft.Xna.Framework.Content.";

    #region Song

    /// <summary>
    /// A Song .xnb as SongReader reads it (the file name of the music, relative to the .xnb, and
    /// its length in milliseconds), and the music itself: one second of silence.
    /// </summary>
    static void WriteSong(string path)
    {
        const int packets = SampleRate / 128 + 1;
        File.WriteAllBytes(path + ".ogg", SilentOgg(packets));

        var content = new MemoryStream();
        var w = new BinaryWriter(content);
        w.Write((byte)1);                           // the song, read by reader 1
        w.Write(Path.GetFileName(path) + ".ogg");
        w.Write((byte)2);                           // its duration, read by reader 2
        w.Write((packets - 1) * 128 * 1000 / SampleRate);
        File.WriteAllBytes(path + ".xnb", Xnb(new[] { Reader + "SongReader", Reader + "Int32Reader" }, 0, content.ToArray()));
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

    #region Models

    /// <summary>
    /// A triangle list: each vertex a position, a normal and a texture coordinate (8 floats),
    /// front faces wound clockwise as XNA culls them.
    /// </summary>
    class Mesh
    {
        public readonly List<float> Vertices = new List<float>();
        public readonly List<ushort> Indices = new List<ushort>();
        public float Radius;

        public int VertexCount
        {
            get { return Vertices.Count / 8; }
        }
    }

    /// <summary>
    /// A cube of the given half size, centred on the origin: four vertices a face.
    /// </summary>
    static Mesh Cube(float half)
    {
        var mesh = new Mesh();
        mesh.Radius = half * (float)Math.Sqrt(3);
        float[][] normals =
        {
            new float[] { 1, 0, 0 }, new float[] { -1, 0, 0 }, new float[] { 0, 0, 1 },
            new float[] { 0, 0, -1 }, new float[] { 0, 1, 0 }, new float[] { 0, -1, 0 }
        };
        foreach (var n in normals)
        {
            // v is up the face, u = v x n to its right, seen from outside.
            float[] v = n[1] == 0 ? new float[] { 0, 1, 0 } : new float[] { 0, 0, -n[1] };
            float[] u = { v[1] * n[2] - v[2] * n[1], v[2] * n[0] - v[0] * n[2], v[0] * n[1] - v[1] * n[0] };
            int first = mesh.VertexCount;
            float[,] corners = { { -1, -1, 0, 1 }, { -1, 1, 0, 0 }, { 1, 1, 1, 0 }, { 1, -1, 1, 1 } };
            for (int c = 0; c < 4; c++)
            {
                for (int i = 0; i < 3; i++)
                {
                    mesh.Vertices.Add(half * (n[i] + corners[c, 0] * u[i] + corners[c, 1] * v[i]));
                }
                mesh.Vertices.AddRange(n);
                mesh.Vertices.Add(corners[c, 2]);
                mesh.Vertices.Add(corners[c, 3]);
            }
            foreach (int i in new[] { 0, 1, 2, 0, 2, 3 })
            {
                mesh.Indices.Add((ushort)(first + i));
            }
        }
        return mesh;
    }

    /// <summary>
    /// A sphere of the given radius, centred on the origin: 12 rings of 16 segments.
    /// </summary>
    static Mesh Sphere(float radius)
    {
        const int rings = 12, segments = 16;
        var mesh = new Mesh();
        mesh.Radius = radius;
        for (int i = 0; i <= rings; i++)
        {
            double theta = Math.PI * i / rings;
            for (int j = 0; j <= segments; j++)
            {
                double phi = 2 * Math.PI * j / segments;
                float x = (float)(Math.Sin(theta) * Math.Cos(phi));
                float y = (float)Math.Cos(theta);
                float z = (float)(Math.Sin(theta) * Math.Sin(phi));
                mesh.Vertices.AddRange(new[] { radius * x, radius * y, radius * z, x, y, z });
                mesh.Vertices.Add((float)j / segments);
                mesh.Vertices.Add((float)i / rings);
            }
        }
        for (int i = 0; i < rings; i++)
        {
            for (int j = 0; j < segments; j++)
            {
                int a = i * (segments + 1) + j, b = a + 1, c = a + segments + 1, d = c + 1;
                foreach (int k in new[] { a, c, b, b, c, d })
                {
                    mesh.Indices.Add((ushort)k);
                }
            }
        }
        return mesh;
    }

    /// <summary>
    /// A VertexBuffer as VertexBufferReader reads it: its declaration (position, normal, texture
    /// coordinate), the vertex count and the vertices.
    /// </summary>
    static void VertexBuffer(BinaryWriter w, Mesh mesh)
    {
        w.Write(32);                                // stride
        w.Write(3);                                 // elements: offset, format, usage, usage index
        w.Write(0); w.Write(2); w.Write(0); w.Write(0);
        w.Write(12); w.Write(2); w.Write(3); w.Write(0);
        w.Write(24); w.Write(1); w.Write(2); w.Write(0);
        w.Write(mesh.VertexCount);
        foreach (var f in mesh.Vertices)
        {
            w.Write(f);
        }
    }

    /// <summary>
    /// An IndexBuffer as IndexBufferReader reads it: 16-bit, its size in bytes, the indices.
    /// </summary>
    static void IndexBuffer(BinaryWriter w, Mesh mesh)
    {
        w.Write(true);
        w.Write(mesh.Indices.Count * 2);
        foreach (var i in mesh.Indices)
        {
            w.Write(i);
        }
    }

    /// <summary>
    /// A Model as ModelReader reads it: one bone, one mesh of one part, whose vertex buffer, index
    /// buffer and BasicEffect are the file's three shared resources.
    /// </summary>
    static byte[] ModelXnb(Mesh mesh)
    {
        var s = new MemoryStream();
        var w = new BinaryWriter(s);
        w.Write((byte)1);                           // the model, read by reader 1
        w.Write(1);                                 // bones: one, unnamed, identity
        w.Write((byte)0);
        foreach (var f in Identity)
        {
            w.Write(f);
        }
        w.Write((byte)0);                           // no parent
        w.Write(0);                                 // no children
        w.Write(1);                                 // meshes: one, unnamed
        w.Write((byte)0);
        w.Write((byte)1);                           // its bone: bone 0
        w.Write(0f);                                // bounding sphere
        w.Write(0f);
        w.Write(0f);
        w.Write(mesh.Radius);
        w.Write((byte)0);                           // tag
        w.Write(1);                                 // parts: one
        w.Write(0);                                 // vertex offset
        w.Write(mesh.VertexCount);
        w.Write(0);                                 // start index
        w.Write(mesh.Indices.Count / 3);            // primitives
        w.Write((byte)0);                           // tag
        w.Write((byte)1);                           // shared resources 1, 2, 3
        w.Write((byte)2);
        w.Write((byte)3);
        w.Write((byte)1);                           // root bone: bone 0
        w.Write((byte)0);                           // tag

        w.Write((byte)3);                           // the vertex buffer, read by reader 3
        VertexBuffer(w, mesh);
        w.Write((byte)4);                           // the index buffer, read by reader 4
        IndexBuffer(w, mesh);
        w.Write((byte)5);                           // the BasicEffect, read by reader 5:
        w.Write("");                                //   no texture
        w.Write(1f); w.Write(1f); w.Write(1f);      //   diffuse colour
        w.Write(0f); w.Write(0f); w.Write(0f);      //   emissive colour
        w.Write(0f); w.Write(0f); w.Write(0f);      //   specular colour
        w.Write(16f);                               //   specular power
        w.Write(1f);                                //   alpha
        w.Write(false);                             //   no vertex colours

        return Xnb(new[]
        {
            Reader + "ModelReader", Reader + "VertexDeclarationReader", Reader + "VertexBufferReader",
            Reader + "IndexBufferReader", Reader + "BasicEffectReader"
        }, 3, s.ToArray());
    }

    /// <summary>
    /// An InstancedModel as the game's InstancedModelReader reads it: the count of parts, then one
    /// InstancedModelPart, read by ReflectiveReader from its [ContentSerializer] fields in the
    /// order they are declared; its effect is the file's one shared resource.
    /// </summary>
    static byte[] InstancedModelXnb(Mesh mesh)
    {
        var s = new MemoryStream();
        var w = new BinaryWriter(s);
        w.Write((byte)1);                           // the model, read by reader 1
        w.Write(1);                                 // parts: one
        w.Write((byte)2);                           // the part, read by reader 2:
        w.Write(mesh.Indices.Count);                //   indexCount
        w.Write(mesh.VertexCount);                  //   vertexCount
        w.Write(32);                                //   vertexStride
        w.Write((byte)4);                           //   vertexDeclaration, read by reader 4
        w.Write(32);
        w.Write(3);
        w.Write(0); w.Write(2); w.Write(0); w.Write(0);
        w.Write(12); w.Write(2); w.Write(3); w.Write(0);
        w.Write(24); w.Write(1); w.Write(2); w.Write(0);
        w.Write((byte)5);                           //   vertexBuffer, read by reader 5
        VertexBuffer(w, mesh);
        w.Write((byte)6);                           //   indexBuffer, read by reader 6
        IndexBuffer(w, mesh);
        w.Write((byte)1);                           //   effect: shared resource 1

        var effect = InstancedEffect();
        w.Write((byte)7);                           // the effect, read by reader 7
        w.Write(effect.Length);
        w.Write(effect);

        return Xnb(new[]
        {
            "GalvaNia.InstancedModelReader, GalvaNia",
            Reader + "ReflectiveReader`1[[GalvaNia.InstancedModelPart, GalvaNia]]",
            Reader + "Int32Reader", Reader + "VertexDeclarationReader", Reader + "VertexBufferReader",
            Reader + "IndexBufferReader", Reader + "EffectReader"
        }, 1, s.ToArray());
    }

    #endregion

    #region Effects

    static readonly float[] Identity = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

    // The vertex shaders' inputs: position, normal, texture coordinate.
    const string VertexHead =
        "uniform vec4 posFixup;\n" +
        "attribute vec4 vs_v0;\n" +
        "attribute vec4 vs_v1;\n" +
        "attribute vec4 vs_v2;\n" +
        "varying vec4 vTexCoord0;\n";

    /// <summary>
    /// GLSL for the row vector v times the matrix parameter at vs_uniforms_vec4[m]: a matrix is
    /// four columns in the constant buffer, so four dot products.
    /// </summary>
    static string Mul(string v, int m)
    {
        return "vec4(dot(" + v + ", vs_uniforms_vec4[" + m + "]), dot(" + v + ", vs_uniforms_vec4[" + (m + 1) +
            "]), dot(" + v + ", vs_uniforms_vec4[" + (m + 2) + "]), dot(" + v + ", vs_uniforms_vec4[" + (m + 3) + "]))";
    }

    // What MonoGame expects at the end of a vertex shader: the flip for render targets, the half
    // pixel offset and depth from Direct3D's 0..1 to OpenGL's -1..1.
    const string VertexTail =
        "    vTexCoord0 = vs_v2;\n" +
        "    gl_Position.y = gl_Position.y * posFixup.y;\n" +
        "    gl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
        "    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n" +
        "}\n";

    /// <summary>
    /// Effects\FurEffect: each shell is the mesh pushed out along its normals by MaxHairLength *
    /// CurrentLayer and bent by Displacement, drawn in Texture tinted by ColourOffset (0-255); a
    /// shell past the first keeps only the hairs of FurTexture (its alpha).
    /// </summary>
    static byte[] FurEffect()
    {
        var s = new MemoryStream();
        var w = MgfxHeader(s, 0x46757231);

        w.Write(2);                                 // constant buffers:
        ConstantBuffer(w, "vs_uniforms_vec4", 240, new[] { 0, 1, 2, 4, 5, 3 }, new[] { 0, 64, 128, 192, 208, 224 });
        ConstantBuffer(w, "ps_uniforms_vec4", 32, new[] { 6, 5 }, new[] { 0, 16 });

        w.Write(2);                                 // shaders:
        Shader(w, true,
            "uniform vec4 vs_uniforms_vec4[15];\n" + VertexHead +
            "void main()\n" +
            "{\n" +
            "    vec4 position = vec4(vs_v0.xyz + vs_v1.xyz * vs_uniforms_vec4[12].x * vs_uniforms_vec4[13].x, 1.0);\n" +
            "    vec4 world = " + Mul("position", 0) + ";\n" +
            "    world.xyz += vs_uniforms_vec4[14].xyz * pow(vs_uniforms_vec4[13].x, 3.0);\n" +
            "    vec4 view = " + Mul("world", 4) + ";\n" +
            "    gl_Position = " + Mul("view", 8) + ";\n" +
            VertexTail,
            new int[0], 0);
        Shader(w, false,
            "#ifdef GL_ES\n" +
            "precision mediump float;\n" +
            "#endif\n" +
            "uniform vec4 ps_uniforms_vec4[2];\n" +
            "uniform sampler2D ps_s0;\n" +
            "uniform sampler2D ps_s1;\n" +
            "varying vec4 vTexCoord0;\n" +
            "void main()\n" +
            "{\n" +
            "    if (ps_uniforms_vec4[1].x > 0.0 && texture2D(ps_s1, vTexCoord0.xy).a == 0.0)\n" +
            "        discard;\n" +
            "    vec4 color = texture2D(ps_s0, vTexCoord0.xy);\n" +
            "    gl_FragColor = vec4(color.rgb * ps_uniforms_vec4[0].rgb / 255.0, color.a);\n" +
            "}\n",
            new[] { 7, 8 }, 1);

        w.Write(9);                                 // parameters:
        Parameter(w, 2, "World", 4, 4, Identity);
        Parameter(w, 2, "View", 4, 4, Identity);
        Parameter(w, 2, "Projection", 4, 4, Identity);
        Parameter(w, 1, "Displacement", 1, 3, new float[3]);
        Parameter(w, 0, "MaxHairLength", 1, 1, new float[1]);
        Parameter(w, 0, "CurrentLayer", 1, 1, new float[1]);
        Parameter(w, 1, "ColourOffset", 1, 4, new float[] { 255, 255, 255, 255 });
        Parameter(w, 3, "Texture", 0, 0, null);
        Parameter(w, 3, "FurTexture", 0, 0, null);

        w.Write(1);                                 // techniques:
        Technique(w, "Fur");
        w.Write(0x5846474D);                        // "MGFX"
        return s.ToArray();
    }

    /// <summary>
    /// The instanced models' effect: technique NoInstancing (the one InstancedModel draws with)
    /// draws the mesh by NoInstancingTransform, View and Projection in Texture.
    /// VertexCount and InstanceTransforms are declared for the code that sets them.
    /// </summary>
    static byte[] InstancedEffect()
    {
        var s = new MemoryStream();
        var w = MgfxHeader(s, 0x496E7331);

        w.Write(1);                                 // constant buffers:
        ConstantBuffer(w, "vs_uniforms_vec4", 192, new[] { 5, 0, 1 }, new[] { 0, 64, 128 });

        w.Write(2);                                 // shaders:
        Shader(w, true,
            "uniform vec4 vs_uniforms_vec4[12];\n" + VertexHead +
            "void main()\n" +
            "{\n" +
            "    vec4 position = vec4(vs_v0.xyz, 1.0);\n" +
            "    vec4 world = " + Mul("position", 0) + ";\n" +
            "    vec4 view = " + Mul("world", 4) + ";\n" +
            "    gl_Position = " + Mul("view", 8) + ";\n" +
            VertexTail,
            new int[0], 0);
        Shader(w, false,
            "#ifdef GL_ES\n" +
            "precision mediump float;\n" +
            "#endif\n" +
            "uniform sampler2D ps_s0;\n" +
            "varying vec4 vTexCoord0;\n" +
            "void main()\n" +
            "{\n" +
            "    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy);\n" +
            "}\n",
            new[] { 3 }, -1);

        w.Write(6);                                 // parameters:
        Parameter(w, 2, "View", 4, 4, Identity);
        Parameter(w, 2, "Projection", 4, 4, Identity);
        Parameter(w, 0, "VertexCount", 1, 1, new float[1]);
        Parameter(w, 3, "Texture", 0, 0, null);
        w.Write((byte)2);                           // InstanceTransforms: 60 matrices
        w.Write((byte)3);
        w.Write("InstanceTransforms");
        w.Write("");
        w.Write(0);
        w.Write((byte)4);
        w.Write((byte)4);
        w.Write(60);
        for (int i = 0; i < 60; i++)
        {
            Parameter(w, 2, "", 4, 4, Identity);
        }
        w.Write(0);
        Parameter(w, 2, "NoInstancingTransform", 4, 4, Identity);

        w.Write(1);                                 // techniques:
        Technique(w, "NoInstancing");
        w.Write(0x5846474D);                        // "MGFX"
        return s.ToArray();
    }

    /// <summary>
    /// The MGFX header: signature, version 10 (MonoGame 3.8), profile 0 (OpenGL) and the key
    /// MonoGame caches the effect by.
    /// </summary>
    static BinaryWriter MgfxHeader(Stream s, int key)
    {
        var w = new BinaryWriter(s);
        w.Write(Encoding.ASCII.GetBytes("MGFX"));
        w.Write((byte)10);
        w.Write((byte)0);
        w.Write(key);
        return w;
    }

    /// <summary>
    /// A constant buffer: the GLSL uniform array it fills, its size in bytes, and each parameter
    /// (its index) with its offset.
    /// </summary>
    static void ConstantBuffer(BinaryWriter w, string name, int size, int[] parameters, int[] offsets)
    {
        w.Write(name);
        w.Write((short)size);
        w.Write(parameters.Length);
        for (int i = 0; i < parameters.Length; i++)
        {
            w.Write(parameters[i]);
            w.Write((ushort)offsets[i]);
        }
    }

    /// <summary>
    /// A shader: its GLSL, its samplers ps_s0, ps_s1... (texture slots 0, 1... fed by the given
    /// parameters), its constant buffer (-1: none) and, for a vertex shader, its inputs.
    /// </summary>
    static void Shader(BinaryWriter w, bool vertex, string glsl, int[] samplers, int constantBuffer)
    {
        w.Write(vertex);
        w.Write(glsl.Length);
        w.Write(Encoding.ASCII.GetBytes(glsl));
        w.Write((byte)samplers.Length);
        for (int i = 0; i < samplers.Length; i++)
        {
            w.Write((byte)0);                       // 2D
            w.Write((byte)i);                       // texture slot
            w.Write((byte)i);                       // sampler slot
            w.Write(false);                         // no sampler state of its own
            w.Write("ps_s" + i);
            w.Write((byte)samplers[i]);
        }
        if (constantBuffer < 0)
        {
            w.Write((byte)0);
        }
        else
        {
            w.Write((byte)1);
            w.Write((byte)constantBuffer);
        }
        if (vertex)
        {
            w.Write((byte)3);                       // name, usage, usage index, location
            w.Write("vs_v0"); w.Write((byte)0); w.Write((byte)0); w.Write((short)0);
            w.Write("vs_v1"); w.Write((byte)3); w.Write((byte)0); w.Write((short)1);
            w.Write("vs_v2"); w.Write((byte)2); w.Write((byte)0); w.Write((short)2);
        }
        else
        {
            w.Write((byte)0);
        }
    }

    /// <summary>
    /// A parameter of class 0 scalar, 1 vector, 2 matrix (floats, with their starting values) or
    /// 3 object (a 2D texture).
    /// </summary>
    static void Parameter(BinaryWriter w, int kind, string name, int rows, int columns, float[] values)
    {
        w.Write((byte)kind);
        w.Write((byte)(kind == 3 ? 7 : 3));         // Texture2D or Single
        w.Write(name);
        w.Write("");                                // semantic
        w.Write(0);                                 // annotations
        w.Write((byte)rows);
        w.Write((byte)columns);
        w.Write(0);                                 // elements
        w.Write(0);                                 // struct members
        if (values != null)
        {
            foreach (var f in values)
            {
                w.Write(f);
            }
        }
    }

    /// <summary>
    /// A technique of one pass: vertex shader 0, pixel shader 1, no render states of its own.
    /// </summary>
    static void Technique(BinaryWriter w, string name)
    {
        w.Write(name);
        w.Write(0);                                 // annotations
        w.Write(1);                                 // passes
        w.Write("P0");
        w.Write(0);
        w.Write(0);
        w.Write(1);
        w.Write(false);
        w.Write(false);
        w.Write(false);
    }

    #endregion
}
