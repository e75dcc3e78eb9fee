/*
 * Stand-in for the HLSL front end of MonoGame's effect compiler (EffectProcessor), which cannot run
 * on Linux. It reads no shader logic, only what an effect exposes: the global parameters of a .fx
 * (scalars, vectors, matrices, arrays, textures, samplers), whether its pass compiles a vertex and a
 * pixel shader, and the input semantics of the vertex shader.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;

namespace EffectStandIn
{
    public class FxParameter
    {
        public string Name;
        public EffectParameterClass Class;
        public EffectParameterType Type;
        public int Rows;
        public int Columns;
        public int Elements;
    }

    public class FxSampler
    {
        public string Name;
        public int Slot;
        public bool IsCube;
        public int TextureParameter;
    }

    public class FxDeclarations
    {
        private static readonly Regex Declaration = new Regex(
            @"^(?:(?:uniform|extern|shared|const)\s+)*(?<type>\w+)\s+(?<name>\w+)\s*(?:\[(?<size>[^\]]+)\])?\s*(?::\s*register\s*\(\s*(?<reg>\w+)\s*\))?\s*(?::\s*\w+)?\s*(?:=(?<init>.*))?$",
            RegexOptions.Singleline);
        private static readonly Regex NumericType = new Regex(@"^(?<base>float|half|double|int|uint|bool)(?<rows>[1-4])?(?:x(?<columns>[1-4]))?$");
        private static readonly Regex Define = new Regex(@"^\s*#define\s+(?<name>\w+)\s+(?<value>.+?)\s*$", RegexOptions.Multiline);
        private static readonly Regex ShaderCompile = new Regex(@"(?<stage>VertexShader|PixelShader)\s*=\s*compile\s+\w+\s+(?<entry>\w+)\s*\(");
        private static readonly Regex SamplerTexture = new Regex(@"\bTexture\s*=\s*[<(]\s*(?<texture>\w+)\s*[>)]", RegexOptions.IgnoreCase);
        private static readonly Regex Function = new Regex(@"^\S+\s+\w+\s*\(");
        private static readonly Regex Semantic = new Regex(@"(?<type>\w+)\s+\w+\s*(?::\s*(?<semantic>[A-Za-z_]+?)(?<index>\d*))?\s*$");

        public readonly List<FxParameter> Parameters = new List<FxParameter>();
        public readonly List<FxSampler> Samplers = new List<FxSampler>();
        public bool HasVertexShader;
        public bool HasPixelShader;

        // Vertex shader input semantics, e.g. POSITION0, COLOR0, TEXCOORD0.
        public readonly List<string> VertexInputs = new List<string>();

        public static FxDeclarations Parse(string fx)
        {
            var result = new FxDeclarations();
            var source = StripComments(fx);

            var defines = new Dictionary<string, string>();
            foreach (Match define in Define.Matches(source))
                defines[define.Groups["name"].Value] = define.Groups["value"].Value;
            // Only #define lines are read, and their values serve only to resolve array sizes;
            // MonoGame's effect compiler runs a full preprocessor over the source, which this stub
            // does not.
            source = Define.Replace(source, string.Empty);

            var vertexEntry = string.Empty;
            foreach (Match compile in ShaderCompile.Matches(source))
            {
                if (compile.Groups["stage"].Value == "VertexShader")
                {
                    result.HasVertexShader = true;
                    // With several passes or techniques, only the last vertex entry is kept, and
                    // the processor writes a single technique; MonoGame's effect compiler keeps
                    // every technique and pass the .fx declares.
                    vertexEntry = compile.Groups["entry"].Value;
                }
                else
                {
                    result.HasPixelShader = true;
                }
            }

            foreach (var statement in TopLevelStatements(source))
                result.AddDeclaration(statement, defines);

            if (result.HasVertexShader)
                result.ReadVertexInputs(source, vertexEntry);

            return result;
        }

        private void AddDeclaration(string statement, Dictionary<string, string> defines)
        {
            if (statement.StartsWith("static") || statement.StartsWith("struct") || statement.StartsWith("technique") || Function.IsMatch(statement))
                return;

            var match = Declaration.Match(statement);
            if (!match.Success)
                return;

            var type = match.Groups["type"].Value;
            var name = match.Groups["name"].Value;
            var lowerType = type.ToLowerInvariant();

            if (lowerType == "texture" || lowerType == "texture2d")
            {
                Parameters.Add(new FxParameter { Name = name, Class = EffectParameterClass.Object, Type = EffectParameterType.Texture2D });
                return;
            }

            if (lowerType == "texturecube")
            {
                Parameters.Add(new FxParameter { Name = name, Class = EffectParameterClass.Object, Type = EffectParameterType.TextureCube });
                return;
            }

            if (lowerType == "sampler" || lowerType == "sampler2d" || lowerType == "samplercube" || lowerType == "samplerstate")
            {
                AddSampler(name, lowerType == "samplercube", match.Groups["reg"].Value, match.Groups["init"].Value);
                return;
            }

            if (lowerType == "matrix")
                type = "float4x4";
            else if (lowerType == "vector")
                type = "float4";

            var numeric = NumericType.Match(type);
            if (!numeric.Success)
                throw new InvalidContentException(string.Format("The effect stand-in cannot read the declaration '{0}'.", statement));

            var parameter = new FxParameter { Name = name, Rows = 1, Columns = 1 };
            switch (numeric.Groups["base"].Value)
            {
                case "bool":
                    parameter.Type = EffectParameterType.Bool;
                    break;
                case "int":
                case "uint":
                    parameter.Type = EffectParameterType.Int32;
                    break;
                default:
                    parameter.Type = EffectParameterType.Single;
                    break;
            }

            if (numeric.Groups["columns"].Success)
            {
                parameter.Class = EffectParameterClass.Matrix;
                parameter.Rows = int.Parse(numeric.Groups["rows"].Value);
                parameter.Columns = int.Parse(numeric.Groups["columns"].Value);
            }
            else if (numeric.Groups["rows"].Success)
            {
                parameter.Class = EffectParameterClass.Vector;
                parameter.Columns = int.Parse(numeric.Groups["rows"].Value);
            }
            else
            {
                parameter.Class = EffectParameterClass.Scalar;
            }

            if (match.Groups["size"].Success)
            {
                var size = match.Groups["size"].Value.Trim();
                while (defines.ContainsKey(size))
                    size = defines[size].Trim();
                parameter.Elements = int.Parse(size, CultureInfo.InvariantCulture);
            }

            Parameters.Add(parameter);
        }

        private void AddSampler(string name, bool isCube, string register, string initialiser)
        {
            var sampler = new FxSampler { Name = name, IsCube = isCube, Slot = Samplers.Count };
            if (register.StartsWith("s"))
                sampler.Slot = int.Parse(register.Substring(1));

            var texture = SamplerTexture.Match(initialiser);
            var textureName = texture.Success ? texture.Groups["texture"].Value : name;
            sampler.TextureParameter = Parameters.FindIndex(p => p.Name == textureName);

            // A sampler without a texture of its own gets a texture parameter under its own name.
            if (sampler.TextureParameter < 0)
            {
                Parameters.Add(new FxParameter { Name = textureName, Class = EffectParameterClass.Object, Type = isCube ? EffectParameterType.TextureCube : EffectParameterType.Texture2D });
                sampler.TextureParameter = Parameters.Count - 1;
            }

            Samplers.Add(sampler);
        }

        // The semantics of the vertex shader's parameters, or of the members of the struct it takes.
        private void ReadVertexInputs(string source, string entry)
        {
            var signature = new Regex(@"\b" + entry + @"\s*\((?<parameters>[^)]*)\)").Match(source);
            if (!signature.Success)
                throw new InvalidContentException(string.Format("The effect stand-in needs the signature of the vertex shader '{0}'.", entry));

            foreach (var parameter in signature.Groups["parameters"].Value.Split(','))
            {
                var declaration = Semantic.Match(parameter.Trim());
                if (!declaration.Success)
                    continue;

                if (declaration.Groups["semantic"].Success)
                {
                    AddVertexInput(declaration);
                    continue;
                }

                var structure = new Regex(@"\bstruct\s+" + declaration.Groups["type"].Value + @"\s*\{(?<members>[^}]*)\}").Match(source);
                if (!structure.Success)
                    continue;

                foreach (var member in structure.Groups["members"].Value.Split(';'))
                {
                    var memberDeclaration = Semantic.Match(member.Trim());
                    if (memberDeclaration.Success && memberDeclaration.Groups["semantic"].Success)
                        AddVertexInput(memberDeclaration);
                }
            }
        }

        private void AddVertexInput(Match declaration)
        {
            var index = declaration.Groups["index"].Value;
            VertexInputs.Add(declaration.Groups["semantic"].Value.ToUpperInvariant() + (index.Length == 0 ? "0" : index));
        }

        private static string StripComments(string source)
        {
            source = Regex.Replace(source, @"/\*.*?\*/", " ", RegexOptions.Singleline);
            return Regex.Replace(source, @"//[^\n]*", string.Empty);
        }

        // Global statements: everything up to a ';' outside braces, or up to the closing brace of a
        // block (function, struct, technique) unless the block is a sampler_state initialiser.
        private static IEnumerable<string> TopLevelStatements(string source)
        {
            var statement = new StringBuilder();
            var depth = 0;

            foreach (var c in source)
            {
                if (c == '{')
                    depth++;

                if (depth == 0 && c == ';')
                {
                    yield return statement.ToString().Trim();
                    statement.Clear();
                    continue;
                }

                statement.Append(c);

                if (c == '}' && --depth == 0 && !statement.ToString().Contains("sampler_state"))
                {
                    yield return statement.ToString().Trim();
                    statement.Clear();
                }
            }
        }
    }
}
