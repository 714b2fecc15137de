using System;

namespace TelmeRix
{
    public class Pattern
    {
        public enum Type { RGB }

        public Type PatternType { get; protected set; }
    }

    /// <summary>
    /// A patch colour on a background colour, both at ColorBitDepth bits a channel; PatternSize is
    /// the patch's share of the screen's area in percent.
    /// </summary>
    public class RGB_Pattern : Pattern
    {
        public RGB_Pattern()
        {
            PatternType = Type.RGB;
        }

        public int ColorBitDepth { get; set; }
        public int PatternRed { get; set; }
        public int PatternGreen { get; set; }
        public int PatternBlue { get; set; }
        public int BackgroundRed { get; set; }
        public int BackgroundGreen { get; set; }
        public int BackgroundBlue { get; set; }
        public int PatternSize { get; set; }
    }

    public class PatternEventArgs : EventArgs
    {
        public PatternEventArgs(Pattern pattern)
        {
            Pattern = pattern;
        }

        public Pattern Pattern { get; }
    }
}
