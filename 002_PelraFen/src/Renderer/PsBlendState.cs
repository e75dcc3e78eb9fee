/*
 * Extra blend states named after image-editing blend modes, each created once as a static
 * instance. They follow the GPU blend equation result = source*sourceFactor (op) dest*destFactor.
 * All of them share the same alpha setup: sourceAlpha*sourceAlpha + destAlpha*(1-sourceAlpha),
 * using the default Add alpha function. All except Lighten and LinearDodge scale the destination
 * colour by one minus source alpha. The fields are public and mutable, and each is a single object
 * shared wherever it is referenced.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Renderer
{
    public static class PsBlendState
    {
        /// <summary>
        /// Colour = src*dst + dst*(1-srcA); e.g. src 0.5, dst 0.8 and srcA 1 give 0.4.
        /// </summary>
        public static BlendState Multiply = new BlendState
                                            {
                                                ColorSourceBlend = Blend.DestinationColor,
                                                ColorDestinationBlend = Blend.InverseSourceAlpha,
                                                ColorBlendFunction = BlendFunction.Add,
                                                AlphaSourceBlend = Blend.SourceAlpha,
                                                AlphaDestinationBlend = Blend.InverseSourceAlpha
                                            };

        /// <summary>
        /// Colour = src*(1-dst) + dst*(1-srcA).
        /// </summary>
        public static BlendState Screen = new BlendState
                                          {
                                              ColorSourceBlend = Blend.InverseDestinationColor,
                                              ColorDestinationBlend = Blend.InverseSourceAlpha,
                                              ColorBlendFunction = BlendFunction.Add,
                                              AlphaSourceBlend = Blend.SourceAlpha,
                                              AlphaDestinationBlend = Blend.InverseSourceAlpha
                                          };

        /// <summary>
        /// Combines the two weighted colour terms with Min instead of adding them.
        /// </summary>
        public static BlendState Darken = new BlendState
                                        {
                                            ColorSourceBlend = Blend.One,
                                            ColorDestinationBlend = Blend.InverseSourceAlpha,
                                            ColorBlendFunction = BlendFunction.Min,
                                            AlphaSourceBlend = Blend.SourceAlpha,
                                            AlphaDestinationBlend = Blend.InverseSourceAlpha
                                        };

        /// <summary>
        /// Combines the colour terms with Max, with both colour factors set to One.
        /// </summary>
        public static BlendState Lighten = new BlendState
                                        {
                                            ColorSourceBlend = Blend.One,
                                            ColorDestinationBlend = Blend.One,
                                            ColorBlendFunction = BlendFunction.Max,
                                            AlphaSourceBlend = Blend.SourceAlpha,
                                            AlphaDestinationBlend = Blend.InverseSourceAlpha
                                        };

        /// <summary>
        /// Plain addition of the two colours, e.g. 0.25 + 0.5 = 0.75.
        /// </summary>
        public static BlendState LinearDodge = new BlendState
                                       {
                                           ColorSourceBlend = Blend.One,
                                           ColorDestinationBlend = Blend.One,
                                           ColorBlendFunction = BlendFunction.Add,
                                           AlphaSourceBlend = Blend.SourceAlpha,
                                           AlphaDestinationBlend = Blend.InverseSourceAlpha
                                       };

        /// <summary>
        /// ReverseSubtract gives dst*(1-srcA) - src; e.g. dst 0.8, srcA 0.5 and src 0.2 give 0.2.
        /// </summary>
        public static BlendState LinearBurn = new BlendState
                                              {
                                                  ColorSourceBlend = Blend.One,
                                                  ColorDestinationBlend = Blend.InverseSourceAlpha,
                                                  ColorBlendFunction = BlendFunction.ReverseSubtract,
                                                  AlphaSourceBlend = Blend.SourceAlpha,
                                                  AlphaDestinationBlend = Blend.InverseSourceAlpha
                                              };
    }
}
