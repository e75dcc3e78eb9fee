/*
 * Stand-in for MonoGame's EffectProcessor (HLSL to MGFX), which needs a Windows shader compiler and
 * cannot run on Linux. It writes an OpenGL MGFX effect that exposes every parameter the .fx declares,
 * with one technique and one pass of pass-through GLSL: the vertex shader (only where the .fx has
 * one) transforms the position by the first 4x4 matrix parameter and forwards colour and texture
 * coordinates; the pixel shader samples the first sampler times the colour. No shader logic is
 * ported. The MGFX layout is the one MonoGame's Effect(GraphicsDevice, byte[]) reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace EffectStandIn
{
    [ContentProcessor(DisplayName = "Effect - stand-in (pass-through GLSL)")]
    public class StandInEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        private const byte MgfxVersion = 10;
        private const byte OpenGLProfile = 0;
        private static readonly string[] Usages = { "POSITION", "COLOR", "TEXCOORD", "NORMAL" };

        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            // MonoGame's EffectProcessor also builds DirectX effects, but this stub rejects every
            // platform except DesktopGL.
            if (context.TargetPlatform != TargetPlatform.DesktopGL)
                throw new InvalidContentException("The effect stand-in writes OpenGL effects only (DesktopGL).");

            return new CompiledEffectContent(Compile(FxDeclarations.Parse(input.EffectCode)));
        }

        public static byte[] Compile(FxDeclarations fx)
        {
            var body = new MemoryStream();
            var writer = new BinaryWriter(body);

            var matrix = fx.Parameters.FindIndex(p => p.Class == EffectParameterClass.Matrix && p.Rows == 4 && p.Columns == 4 && p.Elements == 0);
            var useMatrix = fx.HasVertexShader && matrix >= 0;

            // Constant buffers: the vertex shader's holds the matrix it transforms by.
            writer.Write(useMatrix ? 1 : 0);
            if (useMatrix)
            {
                writer.Write("vs_uniforms_vec4");
                writer.Write((short)64);
                writer.Write(1);
                writer.Write(matrix);
                writer.Write((ushort)0);
            }

            var shaders = new List<Action>();
            var vertexShader = -1;
            var pixelShader = -1;
            if (fx.HasVertexShader)
            {
                vertexShader = shaders.Count;
                shaders.Add(() => WriteVertexShader(writer, fx, useMatrix));
            }
            if (fx.HasPixelShader || fx.HasVertexShader)
            {
                pixelShader = shaders.Count;
                shaders.Add(() => WritePixelShader(writer, fx));
            }

            writer.Write(shaders.Count);
            foreach (var shader in shaders)
                shader();

            WriteParameters(writer, fx.Parameters);

            // One technique, one pass, no render states.
            writer.Write(1);
            writer.Write("StandIn");
            writer.Write(0);
            writer.Write(1);
            writer.Write("P0");
            writer.Write(0);
            writer.Write(vertexShader);
            writer.Write(pixelShader);
            // Render states set in a .fx pass are dropped here, while MonoGame's processor carries
            // them into the compiled pass.
            writer.Write(false);
            writer.Write(false);
            writer.Write(false);

            writer.Write(Signature);
            writer.Flush();

            var effect = new MemoryStream();
            var header = new BinaryWriter(effect);
            header.Write(Signature);
            header.Write(MgfxVersion);
            header.Write(OpenGLProfile);
            // The effect key keeps two different effects apart in GraphicsDevice.EffectCache.
            header.Write(Hash(body.ToArray()));
            header.Write(body.ToArray());
            return effect.ToArray();
        }

        private static int Signature
        {
            get { return BitConverter.ToInt32(Encoding.ASCII.GetBytes("MGFX"), 0); }
        }

        private static void WriteVertexShader(BinaryWriter writer, FxDeclarations fx, bool useMatrix)
        {
            var hasColor = fx.VertexInputs.Contains("COLOR0");
            var hasTexCoord = fx.VertexInputs.Contains("TEXCOORD0");

            var glsl = new StringBuilder();
            if (useMatrix)
                glsl.AppendLine("uniform vec4 vs_uniforms_vec4[4];");
            glsl.AppendLine("uniform vec4 posFixup;");
            glsl.AppendLine("attribute vec4 vs_v0;");
            if (hasColor)
                glsl.AppendLine("attribute vec4 vs_v1;");
            if (hasTexCoord)
                glsl.AppendLine("attribute vec4 vs_v2;");
            glsl.AppendLine("varying vec4 vFrontColor;");
            glsl.AppendLine("varying vec4 vTexCoord0;");
            glsl.AppendLine("void main()");
            glsl.AppendLine("{");
            if (useMatrix)
                glsl.AppendLine("    gl_Position = vec4(dot(vs_v0, vs_uniforms_vec4[0]), dot(vs_v0, vs_uniforms_vec4[1]), dot(vs_v0, vs_uniforms_vec4[2]), dot(vs_v0, vs_uniforms_vec4[3]));");
            else
                glsl.AppendLine("    gl_Position = vs_v0;");
            glsl.AppendLine(hasColor ? "    vFrontColor = vs_v1;" : "    vFrontColor = vec4(1.0);");
            glsl.AppendLine(hasTexCoord ? "    vTexCoord0 = vs_v2;" : "    vTexCoord0 = vec4(0.0);");
            glsl.AppendLine("    gl_Position.y = gl_Position.y * posFixup.y;");
            glsl.AppendLine("    gl_Position.xy += posFixup.zw * gl_Position.ww;");
            glsl.AppendLine("    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;");
            glsl.AppendLine("}");

            writer.Write(true);
            WriteCode(writer, glsl.ToString());
            writer.Write((byte)0);
            writer.Write((byte)(useMatrix ? 1 : 0));
            if (useMatrix)
                writer.Write((byte)0);

            var attributes = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("vs_v0", "POSITION0") };
            if (hasColor)
                attributes.Add(new KeyValuePair<string, string>("vs_v1", "COLOR0"));
            if (hasTexCoord)
                attributes.Add(new KeyValuePair<string, string>("vs_v2", "TEXCOORD0"));

            writer.Write((byte)attributes.Count);
            foreach (var attribute in attributes)
            {
                writer.Write(attribute.Key);
                writer.Write((byte)Array.IndexOf(Usages, attribute.Value.TrimEnd('0')));
                writer.Write((byte)0);
                writer.Write((short)0);
            }
        }

        // The varyings are the ones SpriteBatch's own vertex shader writes, so a pixel-shader-only
        // effect runs behind it.
        private static void WritePixelShader(BinaryWriter writer, FxDeclarations fx)
        {
            var samplers = fx.Samplers.OrderBy(s => s.Slot).ToList();

            var glsl = new StringBuilder();
            glsl.AppendLine("#ifdef GL_ES");
            glsl.AppendLine("precision mediump float;");
            glsl.AppendLine("#endif");
            foreach (var sampler in samplers)
                glsl.AppendLine(string.Format("uniform {0} ps_s{1};", sampler.IsCube ? "samplerCube" : "sampler2D", sampler.Slot));
            glsl.AppendLine("varying vec4 vFrontColor;");
            glsl.AppendLine("varying vec4 vTexCoord0;");
            glsl.AppendLine("void main()");
            glsl.AppendLine("{");
            if (samplers.Count > 0 && !samplers[0].IsCube)
                glsl.AppendLine(string.Format("    gl_FragColor = texture2D(ps_s{0}, vTexCoord0.xy) * vFrontColor;", samplers[0].Slot));
            else
                glsl.AppendLine("    gl_FragColor = vFrontColor;");
            glsl.AppendLine("}");

            writer.Write(false);
            WriteCode(writer, glsl.ToString());
            writer.Write((byte)samplers.Count);
            foreach (var sampler in samplers)
            {
                writer.Write((byte)(sampler.IsCube ? 1 : 0));
                writer.Write((byte)sampler.Slot);
                writer.Write((byte)sampler.Slot);
                writer.Write(false);
                writer.Write("ps_s" + sampler.Slot);
                writer.Write((byte)sampler.TextureParameter);
            }
            writer.Write((byte)0);
            writer.Write((byte)0);
        }

        private static void WriteCode(BinaryWriter writer, string glsl)
        {
            var code = Encoding.ASCII.GetBytes(glsl);
            writer.Write(code.Length);
            writer.Write(code);
        }

        private static void WriteParameters(BinaryWriter writer, List<FxParameter> parameters)
        {
            writer.Write(parameters.Count);
            foreach (var parameter in parameters)
            {
                WriteParameter(writer, parameter, parameter.Name);
            }
        }

        // An array is its element type with one unnamed parameter per element; values start at 0.
        private static void WriteParameter(BinaryWriter writer, FxParameter parameter, string name)
        {
            var isObject = parameter.Class == EffectParameterClass.Object;

            writer.Write((byte)parameter.Class);
            writer.Write((byte)parameter.Type);
            writer.Write(name);
            writer.Write(string.Empty);
            writer.Write(0);
            writer.Write((byte)(isObject ? 0 : parameter.Rows));
            writer.Write((byte)(isObject ? 0 : parameter.Columns));

            writer.Write(parameter.Elements);
            var element = new FxParameter { Class = parameter.Class, Type = parameter.Type, Rows = parameter.Rows, Columns = parameter.Columns };
            for (var i = 0; i < parameter.Elements; i++)
                WriteParameter(writer, element, string.Empty);

            writer.Write(0);
            if (parameter.Elements == 0 && !isObject)
            {
                for (var i = 0; i < parameter.Rows * parameter.Columns; i++)
                    writer.Write(0f);
            }
        }

        private static int Hash(byte[] data)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var b in data)
                    hash = (hash ^ b) * 16777619;
                return hash;
            }
        }
    }
}
