// Stand-in for Bass.Net's Un4seen.Bass.Misc.Visuals: only the drawings that frmPreviewMP3 calls.
// Each one draws the samples at the channel's play position, or one spectrum of them, on the
// background: low levels in the first colour shading to the second for high ones.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Un4seen.Bass.Misc
{
    public class Visuals
    {
        /// <summary>Draws band i at x with its level: 0 to 1 for a spectrum, -1 to 1 for the waveform.</summary>
        delegate void Band(Graphics g, Brush brush, int i, int x, float level);

        float[] peaks = new float[0];
        int[] peakHolds = new int[0];

        public Bitmap CreateSpectrum(int channel, int width, int height, Color color1, Color color2, Color background, bool linear, bool fullSpectrum, bool highQuality)
        {
            return CreateSpectrumLine(channel, width, height, color1, color2, background, 1, 0, linear, fullSpectrum, highQuality);
        }

        public Bitmap CreateSpectrumBean(int channel, int width, int height, Color color1, Color color2, Color background, int beanWidth, bool linear, bool fullSpectrum, bool highQuality)
        {
            return Draw(channel, width, height, color1, color2, background, beanWidth + 1, linear, fullSpectrum, highQuality, false,
                (g, brush, i, x, level) => g.FillEllipse(brush, x, height * (1 - level), beanWidth, height * level));
        }

        public Bitmap CreateSpectrumWave(int channel, int width, int height, Color color1, Color color2, Color background, int lineWidth, bool linear, bool fullSpectrum, bool highQuality)
        {
            PointF last = new PointF(0, height);
            return Draw(channel, width, height, color1, color2, background, lineWidth * 2, linear, fullSpectrum, highQuality, false, (g, brush, i, x, level) =>
            {
                PointF next = new PointF(x, height * (1 - level));
                using (Pen pen = new Pen(brush, lineWidth)) g.DrawLine(pen, last, next);
                last = next;
            });
        }

        public Bitmap CreateSpectrumEllipse(int channel, int width, int height, Color color1, Color color2, Color background, int lineWidth, int distance, bool linear, bool fullSpectrum, bool highQuality)
        {
            return Draw(channel, width, height, color1, color2, background, lineWidth + distance, linear, fullSpectrum, highQuality, false, (g, brush, i, x, level) =>
            {
                using (Pen pen = new Pen(brush, lineWidth)) g.DrawEllipse(pen, x, height * (1 - level) / 2, lineWidth + distance, height * level);
            });
        }

        public Bitmap CreateSpectrumDot(int channel, int width, int height, Color color1, Color color2, Color background, int dotWidth, int distance, bool linear, bool fullSpectrum, bool highQuality)
        {
            return Draw(channel, width, height, color1, color2, background, dotWidth + distance, linear, fullSpectrum, highQuality, false,
                (g, brush, i, x, level) => g.FillEllipse(brush, x, height * (1 - level) - dotWidth, dotWidth, dotWidth));
        }

        public Bitmap CreateSpectrumLine(int channel, int width, int height, Color color1, Color color2, Color background, int lineWidth, int distance, bool linear, bool fullSpectrum, bool highQuality)
        {
            return Draw(channel, width, height, color1, color2, background, lineWidth + distance, linear, fullSpectrum, highQuality, false,
                (g, brush, i, x, level) => g.FillRectangle(brush, x, height * (1 - level), lineWidth, height * level));
        }

        /// <summary>Lines, each with a peak that holds for peakDelay drawings, then falls back.</summary>
        public Bitmap CreateSpectrumLinePeak(int channel, int width, int height, Color color1, Color color2, Color peakColor, Color background, int lineWidth, int peakWidth, int distance, int peakDelay, bool linear, bool fullSpectrum, bool highQuality)
        {
            using (Brush peakBrush = new SolidBrush(peakColor))
            {
                return Draw(channel, width, height, color1, color2, background, lineWidth + distance, linear, fullSpectrum, highQuality, false, (g, brush, i, x, level) =>
                {
                    if (i >= peaks.Length)
                    {
                        Array.Resize(ref peaks, i + 1);
                        Array.Resize(ref peakHolds, i + 1);
                    }
                    if (level >= peaks[i])
                    {
                        peaks[i] = level;
                        peakHolds[i] = peakDelay;
                    }
                    else if (--peakHolds[i] < 0)
                    {
                        peaks[i] = Math.Max(level, peaks[i] - (float)peakWidth / height);
                    }
                    g.FillRectangle(brush, x, height * (1 - level), lineWidth, height * level);
                    g.FillRectangle(peakBrush, x, height * (1 - peaks[i]) - peakWidth, lineWidth, peakWidth);
                });
            }
        }

        /// <summary>The text's letters, one a band, ride on the spectrum.</summary>
        public Bitmap CreateSpectrumText(int channel, int width, int height, Color color1, Color color2, Color background, string text, bool linear, bool fullSpectrum, bool highQuality)
        {
            using (Font font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                return Draw(channel, width, height, color1, color2, background, font.Height, linear, fullSpectrum, highQuality, false,
                    (g, brush, i, x, level) => g.DrawString(text[i % text.Length].ToString(), font, brush, x, (height - font.Height) * (1 - level)));
            }
        }

        /// <summary>The samples themselves as lines from the middle, each tipped with the peak colour.</summary>
        public Bitmap CreateWaveForm(int channel, int width, int height, Color color1, Color color2, Color peakColor, Color background, int lineWidth, bool linear, bool fullSpectrum, bool highQuality)
        {
            using (Brush peakBrush = new SolidBrush(peakColor))
            {
                return Draw(channel, width, height, color1, color2, background, lineWidth, linear, fullSpectrum, highQuality, true, (g, brush, i, x, level) =>
                {
                    float middle = height / 2f, tip = middle * (1 - level);
                    g.FillRectangle(brush, x, Math.Min(tip, middle), lineWidth, Math.Abs(tip - middle));
                    g.FillRectangle(peakBrush, x, tip, lineWidth, 1);
                });
            }
        }

        Bitmap Draw(int channel, int width, int height, Color color1, Color color2, Color background, int step, bool linear, bool fullSpectrum, bool highQuality, bool waveForm, Band band)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, width, height + 1), color2, color1, LinearGradientMode.Vertical))
            {
                g.Clear(background);
                if (highQuality) g.SmoothingMode = SmoothingMode.AntiAlias;
                // the waveform is low in the middle and high at both edges
                if (waveForm) brush.SetBlendTriangularShape(0.5f);
                float[] samples = Bass.ReadWindow(channel);
                if (samples == null) return bitmap;
                float[] levels = waveForm ? samples : Spectrum(samples, linear);
                // without fullSpectrum only the lowest quarter of the frequencies is shown
                int used = waveForm || fullSpectrum ? levels.Length : levels.Length / 4;
                int bands = Math.Max(1, width / Math.Max(1, step));
                for (int i = 0; i < bands; i++) band(g, brush, i, i * step, levels[i * used / bands]);
            }
            return bitmap;
        }

        /// <summary>The levels of the Hann-windowed samples' frequencies, from a radix-2 FFT: the amplitudes, or their square roots.</summary>
        static float[] Spectrum(float[] samples, bool linear)
        {
            int n = samples.Length;
            double[] re = new double[n], im = new double[n];
            for (int i = 0; i < n; i++)
            {
                int reversed = 0;
                for (int bit = 1; bit < n; bit <<= 1) reversed = (reversed << 1) | ((i & bit) != 0 ? 1 : 0);
                re[reversed] = samples[i] * (1 - Math.Cos(2 * Math.PI * i / n)) / 2;
            }
            for (int size = 2; size <= n; size *= 2)
            {
                for (int start = 0; start < n; start += size)
                {
                    for (int k = 0; k < size / 2; k++)
                    {
                        double angle = -2 * Math.PI * k / size, cos = Math.Cos(angle), sin = Math.Sin(angle);
                        int p = start + k, q = p + size / 2;
                        double tr = re[q] * cos - im[q] * sin, ti = re[q] * sin + im[q] * cos;
                        re[q] = re[p] - tr;
                        im[q] = im[p] - ti;
                        re[p] += tr;
                        im[p] += ti;
                    }
                }
            }
            float[] levels = new float[n / 2];
            for (int k = 0; k < levels.Length; k++)
            {
                double amplitude = Math.Sqrt(re[k] * re[k] + im[k] * im[k]) * 4 / n;
                levels[k] = (float)Math.Min(1, linear ? amplitude : Math.Sqrt(amplitude));
            }
            return levels;
        }
    }
}
