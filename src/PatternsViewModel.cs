/*
 * Mirrors the state of one shared PatternIO into bindable colour, size and visibility properties
 * for the UI. The constructor creates the static PatternIO on first use, subscribes to its
 * connection and pattern events, and builds a newline-separated list of its IP strings. When an
 * RGB pattern arrives, its components are scaled by bit depth into Colors and its size becomes a
 * rectangle, after which splash and pattern visibility are reset from the connection state. Each
 * property setter raises PropertyChanged only when the value actually changes. Dispose detaches
 * the handlers, while the shared PatternIO stays alive for other instances and for
 * RestartPatternIO.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace TelmeRix
{
    public class PatternsViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Static, so every view model listens to the same PatternIO; it is created by the first
        /// constructor call and never set back to null.
        /// </summary>
        private static PatternIO patternIO = null;
        private Color _PatternColor;
        private Color _BackgroundColor;
        private Rectangle _PatternSize;
        private bool _SplashVisible;
        private bool _PatternVisible;
        private bool _disposed;
        private static readonly object IOLocker = new object();

        public event PropertyChangedEventHandler PropertyChanged;

        public PatternsViewModel()
        {
            // The lock makes the null check and the creation one step, so concurrent constructors
            // cannot create two PatternIO objects.
            lock (IOLocker)
            {
                if (patternIO == null)
                {
                    patternIO = new PatternIO();
                }
            }

            // Connect and disconnect share one handler because visibility depends only on
            // IsConnected.
            patternIO.PatternServerConnected += patternIO_PatternServerConnectionChanged;
            patternIO.PatternServerDisconnected += patternIO_PatternServerConnectionChanged;
            patternIO.PatternChanged += patternIO_PatternChanged;

            // Joins the IP strings with newlines and no trailing newline, so two addresses give
            // "a\nb" and no addresses give an empty message.
            string IP_Message = "";
            bool first = true;
            foreach (string IP in patternIO.IP_Strings)
            {
                if (!first)
                {
                    IP_Message += "\n";
                }
                IP_Message += IP;
                first = false;
            }
            this.IP_Message = IP_Message;

            BackgroundColor = new Color(0.0, 0.0, 0.0);
            PatternColor = new Color(0.0, 0.0, 0.0);
            // From here on the two visibility flags are opposites, showing the splash until the
            // server connects.
            SplashVisible = !patternIO.IsConnected;
            PatternVisible = patternIO.IsConnected;
        }

        public string IP_Message { get; private set; }

        private void patternIO_PatternChanged(object sender, PatternEventArgs e)
        {
            // Only RGB patterns update colours and size; any other pattern type still falls
            // through to the visibility reset.
            if (e.Pattern.PatternType == Pattern.Type.RGB)
            {
                var pattern = ((RGB_Pattern)e.Pattern);
                this.PatternColor = new Color(
                    GetNormalizedFromPatternInfo(pattern.PatternRed, pattern.ColorBitDepth),
                    GetNormalizedFromPatternInfo(pattern.PatternGreen, pattern.ColorBitDepth),
                    GetNormalizedFromPatternInfo(pattern.PatternBlue, pattern.ColorBitDepth));
                this.BackgroundColor = new Color(
                    GetNormalizedFromPatternInfo(pattern.BackgroundRed, pattern.ColorBitDepth),
                    GetNormalizedFromPatternInfo(pattern.BackgroundGreen, pattern.ColorBitDepth),
                    GetNormalizedFromPatternInfo(pattern.BackgroundBlue, pattern.ColorBitDepth));

                this.PatternSize = CalculateRectangle(pattern.PatternSize);
            }
            ResetVisibility();
        }

        private void patternIO_PatternServerConnectionChanged(object sender, EventArgs e)
        {
            ResetVisibility();
        }

        private void ResetVisibility()
        {
            this.SplashVisible = !patternIO.IsConnected;
            this.PatternVisible = patternIO.IsConnected;
        }

        /// <summary>
        /// Forces the splash whatever the connection state; the next connection event or pattern
        /// change overrides it through ResetVisibility.
        /// </summary>
        public void SetSplash()
        {
            this.SplashVisible = true;
            this.PatternVisible = false;
        }

        public Color PatternColor
        {
            get { return this._PatternColor; }
            set
            {
                // Comparing first avoids raising PropertyChanged for unchanged values; the other
                // setters follow the same rule.
                if (value != this._PatternColor)
                {
                    this._PatternColor = value;
                    OnPropertyChanged();
                }
            }
        }

        public Color BackgroundColor
        {
            get { return this._BackgroundColor; }
            set
            {
                if (value != this._BackgroundColor)
                {
                    this._BackgroundColor = value;
                    OnPropertyChanged();
                }
            }
        }

        public Rectangle PatternSize
        {
            get { return this._PatternSize; }
            set
            {
                if (value != this._PatternSize)
                {
                    this._PatternSize = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool SplashVisible
        {
            get { return this._SplashVisible; }
            set
            {
                if (value != this._SplashVisible)
                {
                    this._SplashVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool PatternVisible
        {
            get { return this._PatternVisible; }
            set
            {
                if (value != this._PatternVisible)
                {
                    this._PatternVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Maps a raw component to the 0 to 1 range: at bit depth 8 the maximum is 255, so 128
        /// gives about 0.502, and at depth 10, 1023 gives 1.0.
        /// </summary>
        static double GetNormalizedFromPatternInfo(int value, int bitSize)
        {
            double maxValue = Math.Pow(2, bitSize) - 1;
            return value / maxValue;
        }

        static byte GetByteFromPatternInfo(int value, int bitSize)
        {
            while (bitSize != 8)
            {
                if (bitSize < 8)
                {
                    bitSize++;
                    value <<= 1;
                }
                if (bitSize > 8)
                {
                    bitSize--;
                    value >>= 1;
                }
            }
            return (byte)value;
        }

        /// <summary>
        /// Treats size as a percentage of area and takes the square root for the side length: 25
        /// gives sqrt(0.25) = 0.5 for both width and height, placed at (0.5, 0.5).
        /// </summary>
        static Rectangle CalculateRectangle(int size)
        {
            double width = Math.Sqrt(size / 100.0);
            return new Rectangle(.5, .5, width, width);
        }

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so setters pass no argument.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string info = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Takes the same lock as the constructor; if no view model has created PatternIO yet,
        /// nothing happens.
        /// </summary>
        public static void RestartPatternIO()
        {
            lock (IOLocker)
            {
                if (patternIO != null)
                {
                    patternIO.Restart();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeat calls no-ops. Only this instance's handlers are removed;
        /// PatternIO itself is left running because it is static and shared.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (patternIO != null)
                    {
                        patternIO.PatternChanged -= patternIO_PatternChanged;
                        patternIO.PatternServerConnected -= patternIO_PatternServerConnectionChanged;
                        patternIO.PatternServerDisconnected -= patternIO_PatternServerConnectionChanged;
                    }
                }
                _disposed = true;
            }
        }
    }
}
