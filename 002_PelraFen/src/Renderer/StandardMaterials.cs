/*
 * Creates five solid-colour materials, each backed by a 1x1 texture, and keeps them in public
 * static fields. Create must be called with the engine before any field is read, because the
 * fields stay null until then.
 */
using PelraFen.Effects;

namespace PelraFen.Renderer
{
    public static class StandardMaterials
    {
        public static Material BlackMaterial;
        public static Material WhiteMaterial;
        public static Material GreenMaterial;
        public static Material RedMaterial;
        public static Material BlueMaterial;

        internal static void Create(Engine engine)
        {
            BlackMaterial = CreateMaterial(engine, "BlackTexture", 0, 0, 0, 255);
            WhiteMaterial = CreateMaterial(engine, "WhiteTexture", 255, 255, 255, 255);
            RedMaterial = CreateMaterial(engine, "RedTexture", 255, 0, 0, 255);
            GreenMaterial = CreateMaterial(engine, "GreenTexture", 0, 255, 0, 255);
            BlueMaterial = CreateMaterial(engine, "BlueTexture", 0, 0, 255, 255);
        }

        private static Material CreateMaterial(Engine engine, string textureName, byte r, byte g, byte b, byte a)
        {
            // The four bytes are red, green, blue and alpha in that order and form the single
            // texel of the 1x1 texture; alpha is 255 for every standard material.
            var data = new byte[4];
            data[0] = r;
            data[1] = g;
            data[2] = b;
            data[3] = a;

            var handle = engine.CreateTexture(textureName, 1, 1, ref data);
            var material = new Material { TextureHandle = handle };

            engine.RegisterMaterial(material);

            return material;
        }
    }
}
