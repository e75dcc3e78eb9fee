/*
 * Flag enums for text layout. Combined alignments OR one horizontal bit with one vertical bit,
 * e.g. TopLeft 0x09 = Top 0x08 | Left 0x01 and BottomLeft 0x011 = Bottom 0x10 | Left 0x01.
 */
using System;

namespace PelraFen.Debug
{
    [Flags]
    public enum Alignment
    {
        None = 0x00,
        Left = 0x01,
        Right = 0x02,
        HorizontalCenter = 0x04,

        Top = 0x08,
        Bottom = 0x10,
        VerticalCenter = 0x20,
    
        TopLeft = 0x09,
        TopRight = 0x0A,
        TopCenter = 0x0C,
    
        BottomLeft = 0x011,
        BottomRight = 0x012,
        BottomCenter = 0x014,

        CenterLeft = 0x21,
        CenterRight = 0x22,
        Center = 0x24
    }

    [Flags]
    public enum AppendNumberOptions
    {
        None = 0,
        PositiveSign = 1,
        NumberGroup = 2
    }
}
