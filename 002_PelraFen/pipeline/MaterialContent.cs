/*
 * Build-time form of a PelraFen.Effects.Material: texture asset names (the first is the main
 * texture), the effect asset name and the effect parameter bindings.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace PelraFen.Pipeline
{
    public class MaterialContent
    {
        [ContentSerializer(Optional = true, CollectionItemName = "Texture")]
        public List<string> Textures = new List<string>();

        [ContentSerializer(Optional = true)]
        public string Effect = string.Empty;

        [ContentSerializer(Optional = true, CollectionItemName = "Binding")]
        public List<EffectParameterBindingContent> Bindings = new List<EffectParameterBindingContent>();
    }
}
