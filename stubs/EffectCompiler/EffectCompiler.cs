// A stand-in for MonoGame's effect compiler (mgfxc). mgfxc turns HLSL into GLSL with Windows'
// d3dcompiler and cannot run here, so this tool takes the GLSL as written and packs it, as mgfxc
// does for the OpenGL profile, into MonoGame 3.8.3's effect format (MGFX version 10, profile 0)
// inside an .xnb read by MonoGame's EffectReader.
//
// usage: dotnet EffectCompiler.dll OUTPUT-FOLDER NAME.effect.json...   (writes OUTPUT-FOLDER/NAME.xnb)
//
// NAME.effect.json lists the parameters and techniques:
//   { "parameters": [ { "name": "lightMask", "type": "texture2d" },
//                     { "name": "SampleWeights", "type": "float", "elements": 15 } ],
//     "techniques": [ { "name": "Technique1",
//                       "passes": [ { "name": "Pass1", "vertex": "a.vert", "pixel": "b.frag" } ] } ] }
// Types: float, float2, float3, float4, float4x4, bool, int, texture2d. A pass without "vertex" keeps
// the vertex shader already set (SpriteBatch's). Shader paths are relative to the .json file.
//
// The GLSL (no #version, as mgfxc writes it) declares what MonoGame's GL backend binds, by name:
//   uniform vec4 P;  uniform vec4 P[n];  one register (vec4) per scalar/vector/array element,
//                                        four per matrix (one per column); P is a parameter.
//   uniform sampler2D T;                 T is a texture2d parameter; texture unit = order of declaration.
//   attribute vec4 POSITION0;            vertex inputs are named by their semantic (COLOR0, NORMAL0, ...).
//   uniform vec4 posFixup;               set by MonoGame; vertex shaders end with mgfxc's lines
//                                        gl_Position.y = gl_Position.y * posFixup.y;
//                                        gl_Position.xy += posFixup.zw * gl_Position.ww;
//                                        gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
// Sprite pixel shaders read varyings vTexCoord0 and vFrontColor, as SpriteBatch's vertex shader writes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace MonoGameEffectCompilerStandIn
{
    public static class EffectCompiler
    {
        const int MGFXVersion = 10;       // Effect.MGFXHeader.MGFXVersion in MonoGame 3.8.3
        const int OpenGLProfile = 0;      // Shader.PlatformProfile() in Shader.OpenGL.cs
        const string ReaderName = "Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework, Version=3.8.3.0, Culture=neutral, PublicKeyToken=null";

        class Param { public string Name, Type; public int Elements; public int Class, XnaType, Rows, Columns; }
        class CBuffer { public string Name; public int Param, Size; }
        class Sampler { public string Name; public int Param, Slot; }
        class VertexInput { public string Name; public int Usage, Index; }
        class Shader { public bool IsVertex; public byte[] Code; public List<Sampler> Samplers = new(); public List<int> CBuffers = new(); public List<VertexInput> Attributes = new(); }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: EffectCompiler OUTPUT-FOLDER NAME.effect.json...");
                return 1;
            }
            try
            {
                Directory.CreateDirectory(args[0]);
                foreach (var source in args.Skip(1))
                {
                    var name = Path.GetFileName(source);
                    name = name.Substring(0, name.IndexOf('.'));
                    var output = Path.Combine(args[0], name + ".xnb");
                    File.WriteAllBytes(output, WriteXnb(Compile(source)));
                    Console.WriteLine($"EffectCompiler: {source} -> {output}");
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("EffectCompiler: error: " + e.Message);
                return 1;
            }
        }

        /// <summary>Reads NAME.effect.json and its GLSL and returns the MGFX bytes.</summary>
        public static byte[] Compile(string sourcePath)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(sourcePath));
            using var doc = JsonDocument.Parse(File.ReadAllText(sourcePath), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var root = doc.RootElement;

            var parameters = new List<Param>();
            if (root.TryGetProperty("parameters", out var ps))
                foreach (var p in ps.EnumerateArray())
                    parameters.Add(MakeParam(p.GetProperty("name").GetString(), p.GetProperty("type").GetString(),
                                             p.TryGetProperty("elements", out var el) ? el.GetInt32() : 0));

            var cbuffers = new List<CBuffer>();
            var shaders = new List<Shader>();
            var shaderIndex = new Dictionary<string, int>();
            int ShaderFor(JsonElement pass, string key, bool vertex)
            {
                if (!pass.TryGetProperty(key, out var file))
                    return -1;
                var path = Path.Combine(dir, file.GetString());
                var id = (vertex ? "v:" : "p:") + path;
                if (!shaderIndex.TryGetValue(id, out var index))
                {
                    shaders.Add(ReadShader(path, vertex, parameters, cbuffers));
                    shaderIndex[id] = index = shaders.Count - 1;
                }
                return index;
            }

            var techniques = new List<(string name, List<(string name, int vs, int ps)> passes)>();
            foreach (var t in root.GetProperty("techniques").EnumerateArray())
            {
                var passes = new List<(string, int, int)>();
                foreach (var pass in t.GetProperty("passes").EnumerateArray())
                    passes.Add((pass.TryGetProperty("name", out var pn) ? pn.GetString() : "", ShaderFor(pass, "vertex", true), ShaderFor(pass, "pixel", false)));
                techniques.Add((t.GetProperty("name").GetString(), passes));
            }
            if (techniques.Count == 0)
                throw new InvalidDataException(sourcePath + ": no technique");

            // The body as EffectObject.writer.cs writes it, after the 10-byte header.
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(cbuffers.Count);
            foreach (var cb in cbuffers)
            {
                w.Write(cb.Name);
                w.Write((ushort)cb.Size);
                w.Write(1);
                w.Write(cb.Param);
                w.Write((ushort)0);
            }
            w.Write(shaders.Count);
            foreach (var s in shaders)
            {
                w.Write(s.IsVertex);
                w.Write(s.Code.Length);
                w.Write(s.Code);
                w.Write((byte)s.Samplers.Count);
                foreach (var sm in s.Samplers)
                {
                    w.Write((byte)0);             // SamplerType.Sampler2D
                    w.Write((byte)sm.Slot);       // texture slot
                    w.Write((byte)sm.Slot);       // sampler slot
                    w.Write(false);               // no sampler state: the device's state is used
                    w.Write(sm.Name);
                    w.Write((byte)sm.Param);
                }
                w.Write((byte)s.CBuffers.Count);
                foreach (var c in s.CBuffers)
                    w.Write((byte)c);
                w.Write((byte)s.Attributes.Count);
                foreach (var a in s.Attributes)
                {
                    w.Write(a.Name);
                    w.Write((byte)a.Usage);
                    w.Write((byte)a.Index);
                    w.Write((short)0);            // location: looked up when the program links
                }
            }
            WriteParameters(w, parameters);
            w.Write(techniques.Count);
            foreach (var (name, passes) in techniques)
            {
                w.Write(name);
                w.Write(0);                       // annotations
                w.Write(passes.Count);
                foreach (var (pname, vs, psh) in passes)
                {
                    w.Write(pname);
                    w.Write(0);                   // annotations
                    w.Write(vs);
                    w.Write(psh);
                    w.Write(false);               // blend state: the one set on the device
                    w.Write(false);               // depth-stencil state
                    w.Write(false);               // rasterizer state
                }
            }
            w.Flush();

            var mgfx = new MemoryStream();
            var h = new BinaryWriter(mgfx);
            h.Write("MGFX".ToCharArray());
            h.Write((byte)MGFXVersion);
            h.Write((byte)OpenGLProfile);
            h.Write(ComputeHash(body.ToArray()));  // effect key: the device caches effects by it
            h.Write(body.ToArray());
            h.Write("MGFX".ToCharArray());
            h.Flush();
            return mgfx.ToArray();
        }

        static Param MakeParam(string name, string type, int elements)
        {
            // (class, type, rows, columns) as EffectParameterClass / EffectParameterType number them.
            var (cls, xt, rows, cols) = type switch
            {
                "float" => (0, 3, 1, 1),
                "float2" => (1, 3, 1, 2),
                "float3" => (1, 3, 1, 3),
                "float4" => (1, 3, 1, 4),
                "float4x4" => (2, 3, 4, 4),
                "bool" => (0, 1, 1, 1),
                "int" => (0, 2, 1, 1),
                "texture2d" => (3, 7, 0, 0),
                _ => throw new InvalidDataException($"parameter {name}: unknown type {type}"),
            };
            return new Param { Name = name, Type = type, Elements = elements, Class = cls, XnaType = xt, Rows = rows, Columns = cols };
        }

        // Registers (vec4) a parameter fills in a constant buffer, as ConstantBuffer.SetParameter counts them.
        static int Registers(Param p) => Math.Max(1, p.Elements) * (p.Class == 2 ? p.Columns : p.Rows);

        static void WriteParameters(BinaryWriter w, List<Param> parameters)
        {
            w.Write(parameters.Count);
            foreach (var p in parameters)
            {
                WriteParameter(w, p, p.Name, p.Elements);
            }
        }

        static void WriteParameter(BinaryWriter w, Param p, string name, int elements)
        {
            w.Write((byte)p.Class);
            w.Write((byte)p.XnaType);
            w.Write(name);
            w.Write("");                          // semantic
            w.Write(0);                           // annotations
            w.Write((byte)p.Rows);
            w.Write((byte)p.Columns);
            w.Write(elements);                    // elements: unnamed, of the same class and type
            for (var i = 0; i < elements; i++)
                WriteParameter(w, p, "", 0);
            w.Write(0);                           // struct members
            // Default value of a numeric parameter without elements: floats (MojoShader's GL
            // convention, which the OpenGL reader follows for bool and int too).
            if (elements == 0 && p.Class != 3)
                for (var i = 0; i < p.Rows * p.Columns; i++)
                    w.Write(0f);
        }

        static readonly Regex Comments = new Regex(@"//[^\n]*|/\*.*?\*/", RegexOptions.Singleline);
        static readonly Regex Declaration = new Regex(@"^\s*(uniform|attribute)\s+(\w+)\s+(\w+)\s*(?:\[\s*(\d+)\s*\])?\s*;", RegexOptions.Multiline);
        static readonly Regex Semantic = new Regex(@"^(POSITION|COLOR|TEXCOORD|NORMAL|BINORMAL|TANGENT|BLENDINDICES|BLENDWEIGHT|DEPTH|FOG|PSIZE)(\d*)$");

        static Shader ReadShader(string path, bool vertex, List<Param> parameters, List<CBuffer> cbuffers)
        {
            var text = File.ReadAllText(path);
            if (text.Any(c => c > 127))
                throw new InvalidDataException(path + ": MonoGame reads shader code as ASCII; the file has other characters");
            var shader = new Shader { IsVertex = vertex, Code = Encoding.ASCII.GetBytes(text) };
            var hasPosFixup = false;

            foreach (Match m in Declaration.Matches(Comments.Replace(text, "")))
            {
                string kind = m.Groups[1].Value, type = m.Groups[2].Value, name = m.Groups[3].Value;
                int count = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 1;
                var where = $"{path}: {kind} {type} {name}";
                if (kind == "attribute")
                {
                    var sm = Semantic.Match(name);
                    if (!vertex || !sm.Success)
                        throw new InvalidDataException(where + ": vertex attributes are named by semantic, e.g. POSITION0");
                    var usage = Array.IndexOf(new[] { "POSITION", "COLOR", "TEXCOORD", "NORMAL", "BINORMAL", "TANGENT", "BLENDINDICES", "BLENDWEIGHT", "DEPTH", "FOG", "PSIZE" }, sm.Groups[1].Value);
                    shader.Attributes.Add(new VertexInput { Name = name, Usage = usage, Index = sm.Groups[2].Length > 0 ? int.Parse(sm.Groups[2].Value) : 0 });
                    continue;
                }
                if (name == "posFixup")
                {
                    hasPosFixup = true;
                    continue;
                }
                var index = parameters.FindIndex(p => p.Name == name);
                if (index < 0)
                    throw new InvalidDataException(where + ": no parameter of that name");
                var param = parameters[index];
                if (type == "sampler2D")
                {
                    if (param.Type != "texture2d")
                        throw new InvalidDataException(where + ": the parameter is not a texture2d");
                    shader.Samplers.Add(new Sampler { Name = name, Param = index, Slot = shader.Samplers.Count });
                }
                else if (type == "vec4")
                {
                    // MonoGame's GL ConstantBuffer uploads a buffer with glUniform4fv to the uniform
                    // named after it, so each parameter here is a buffer of its own, named after it.
                    if (param.Type == "texture2d" || count != Registers(param))
                        throw new InvalidDataException($"{where}: {param.Type}{(param.Elements > 0 ? $"[{param.Elements}]" : "")} needs uniform vec4 {name}[{Registers(param)}]");
                    var cb = cbuffers.FindIndex(c => c.Name == name);
                    if (cb < 0)
                    {
                        cbuffers.Add(new CBuffer { Name = name, Param = index, Size = Registers(param) * 16 });
                        cb = cbuffers.Count - 1;
                    }
                    shader.CBuffers.Add(cb);
                }
                else
                    throw new InvalidDataException(where + ": uniforms are vec4 (constants) or sampler2D (textures)");
            }
            if (vertex && !hasPosFixup)
                throw new InvalidDataException(path + ": a vertex shader applies posFixup (see the top of EffectCompiler.cs)");
            return shader;
        }

        /// <summary>Wraps MGFX bytes in an uncompressed DesktopGL .xnb for EffectReader.</summary>
        public static byte[] WriteXnb(byte[] mgfx)
        {
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write7BitEncodedInt(1);             // type readers
            w.Write(ReaderName);
            w.Write(0);                           // reader version
            w.Write7BitEncodedInt(0);             // shared resources
            w.Write7BitEncodedInt(1);             // the object: reader 1 (EffectReader)
            w.Write(mgfx.Length);
            w.Write(mgfx);
            w.Flush();

            var xnb = new MemoryStream();
            var x = new BinaryWriter(xnb);
            x.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });  // DesktopGL, XNB 5, Reach, uncompressed
            x.Write((int)(10 + body.Length));
            x.Write(body.ToArray());
            x.Flush();
            return xnb.ToArray();
        }

        // MonoGame.Framework.Utilities.Hash.ComputeHash (modified FNV).
        static int ComputeHash(byte[] data)
        {
            unchecked
            {
                const int p = 16777619;
                var hash = (int)2166136261;
                foreach (var b in data)
                    hash = (hash ^ b) * p;
                hash += hash << 13;
                hash ^= hash >> 7;
                hash += hash << 3;
                hash ^= hash >> 17;
                hash += hash << 5;
                return hash;
            }
        }
    }
}
