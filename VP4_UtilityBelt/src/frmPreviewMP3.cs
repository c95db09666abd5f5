/*
 * Plays the audio file whose path arrives in the form's Tag and draws a live visualization of it.
 * Start initializes BASS, opens and plays a stream, then enables a timer whose ticks render the
 * selected visual into the picture box. The fields stream and vis are shared by all handlers:
 * stream is nonzero only while something plays, and vis is the combo index chosen. Stop and form
 * closing free the stream and BASS, in that order, and reset stream to zero so Start can run
 * again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Un4seen.Bass;
using Un4seen.Bass.Misc;

namespace VP4_UtilityBelt
{
    public class frmPreviewMP3 : Form
    {
        private IContainer components;
        private TextBox tbMP3File;
        private Button btnPreviewStart;
        private Button btnStopMP3;
        private PictureBox pbVisual;
        private Timer timerVisual;
        private Label label1;
        private ComboBox cbVisuals;

        /// <summary>
        /// One Visuals instance is reused by every tick.
        /// </summary>
        Visuals myVis = new Visuals();
        int stream = 0;    // the music stream
        /// <summary>
        /// Load sets the combo to index 0, which raises SelectedIndexChanged and overwrites this
        /// value with 0 before any tick runs.
        /// </summary>
        int vis = 2;       // visual type

        // Constructor
        public frmPreviewMP3()
        {
            InitializeComponent();
        }

        // -----------------------------
        // Dispose unmanaged resources
        // -----------------------------
        protected override void Dispose(bool disposing)
        {
            // The timer was created inside components, so it is disposed here too.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        // -----------------------------
        // Form layout
        // -----------------------------
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmPreviewMP3));
            tbMP3File = new TextBox();
            btnPreviewStart = new Button();
            btnStopMP3 = new Button();
            pbVisual = new PictureBox();
            timerVisual = new Timer(components);
            label1 = new Label();
            cbVisuals = new ComboBox();
            ((ISupportInitialize)pbVisual).BeginInit();
            this.SuspendLayout();

            // tbMP3File
            tbMP3File.Enabled = false;
            tbMP3File.Location = new Point(12, 12);
            tbMP3File.Name = "tbMP3File";
            tbMP3File.Size = new Size(591, 20);
            tbMP3File.TabIndex = 0;

            // btnPreviewStart
            btnPreviewStart.Location = new Point(528, 38);
            btnPreviewStart.Name = "btnPreviewStart";
            btnPreviewStart.Size = new Size(75, 23);
            btnPreviewStart.TabIndex = 1;
            btnPreviewStart.Text = "Start MP3";
            btnPreviewStart.UseVisualStyleBackColor = true;
            btnPreviewStart.Click += new EventHandler(btnPreviewStart_Click);

            // btnStopMP3
            btnStopMP3.Enabled = false;
            btnStopMP3.Location = new Point(528, 67);
            btnStopMP3.Name = "btnStopMP3";
            btnStopMP3.Size = new Size(75, 23);
            btnStopMP3.TabIndex = 2;
            btnStopMP3.Text = "Stop MP3";
            btnStopMP3.UseVisualStyleBackColor = true;
            btnStopMP3.Click += new EventHandler(btnStopMP3_Click);

            // pbVisual
            pbVisual.BackColor = Color.DimGray;
            pbVisual.BorderStyle = BorderStyle.FixedSingle;
            pbVisual.Location = new Point(12, 96);
            pbVisual.Name = "pbVisual";
            pbVisual.Size = new Size(591, 247);
            pbVisual.TabIndex = 3;
            pbVisual.TabStop = false;

            // timerVisual
            timerVisual.Tick += new EventHandler(timerVisual_Tick);

            // label1
            label1.AutoSize = true;
            label1.Location = new Point(12, 41);
            label1.Name = "label1";
            label1.Size = new Size(46, 13);
            label1.TabIndex = 4;
            label1.Text = "Visuals -";

            // cbVisuals
            cbVisuals.DropDownStyle = ComboBoxStyle.DropDownList;
            cbVisuals.FormattingEnabled = true;
            cbVisuals.Items.AddRange(new object[] {
                "Spectrum",
                "Spectrum - Bean",
                "Spectrum - Wave",
                "Spectrum - Ellipse",
                "Spectrum - Dot",
                "Spectrum - Line",
                "Spectrum - Peak",
                "Spectrum - Text",
                "Spectrum - Waveform"});
            cbVisuals.Location = new Point(64, 38);
            cbVisuals.Name = "cbVisuals";
            cbVisuals.Size = new Size(162, 21);
            cbVisuals.TabIndex = 5;
            cbVisuals.SelectedIndexChanged += new EventHandler(cbVisuals_SelectedIndexChanged);

            // frmPreviewMP3
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(615, 355);
            this.Controls.Add(cbVisuals);
            this.Controls.Add(label1);
            this.Controls.Add(pbVisual);
            this.Controls.Add(btnStopMP3);
            this.Controls.Add(btnPreviewStart);
            this.Controls.Add(tbMP3File);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "frmPreviewMP3";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Preview MP3";
            this.FormClosing += new FormClosingEventHandler(frmPreviewMP3_FormClosing);
            this.Load += new EventHandler(frmPreviewMP3_Load);
            ((ISupportInitialize)pbVisual).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // -----------------------------
        // Form loading
        // -----------------------------
        private void frmPreviewMP3_Load(object sender, EventArgs e)
        {
            // Tag must be set before the form loads; a null Tag throws here.
            tbMP3File.Text = this.Tag.ToString();
            cbVisuals.SelectedIndex = 0;
        }

        // -----------------------------
        // Start playing MP3
        // -----------------------------
        private void btnPreviewStart_Click(object sender, EventArgs e)
        {
            // A nonzero handle means a stream is already playing, so a second click neither
            // reinitializes BASS nor opens another stream.
            if (stream != 0) return;

            // please register for a licence at www.un4seen.com
            Un4seen.Bass.BassNet.Registration("user@example.com", "YOUR-REGISTRATION-KEY");

            // Uses the default device at 44100 Hz; if initialization fails the click ends here
            // with no message and the buttons stay unchanged.
            if (Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero))
            {
                // An offset and length of 0 open the whole file; a returned handle of 0 means the
                // file could not be opened.
                stream = Bass.BASS_StreamCreateFile(tbMP3File.Text, 0, 0, BASSFlag.BASS_DEFAULT);
                if (stream != 0)
                {
                    Bass.BASS_ChannelPlay(stream, false);
                }
                else
                {
                    // The error code is turned into text by concatenating it with an empty string.
                    MessageBox.Show("" + Bass.BASS_ErrorGetCode(), "Error playing MP3!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Nothing plays, so BASS is freed and Start stays enabled for another try.
                    Bass.BASS_Free();
                    return;
                }

                // Button states mirror stream: only one of Start and Stop is enabled at a time.
                btnStopMP3.Enabled = true;
                btnPreviewStart.Enabled = false;
                // No interval is set, so the timer ticks at the Windows Forms default of 100 ms.
                timerVisual.Enabled = true;
            }
        }

        // -----------------------------
        // Stop MP3
        // -----------------------------
        private void btnStopMP3_Click(object sender, EventArgs e)
        {
            if (stream != 0)
            {
                // The stream is freed before BASS itself, and stream is zeroed afterwards so the
                // guard in Start lets playback begin again.
                Bass.BASS_StreamFree(stream);
                Bass.BASS_Free();
                stream = 0;
                timerVisual.Enabled = false;
                btnStopMP3.Enabled = false;
                btnPreviewStart.Enabled = true;
            }
        }

        // -----------------------------
        // Draw visualizations
        // -----------------------------
        private void timerVisual_Tick(object sender, EventArgs e)
        {
            // vis holds the combo index; an index outside 0 to 8 leaves the picture unchanged.
            // The picture of the last tick is disposed once a new one replaces it.
            Image lastImage = pbVisual.Image;
            switch (vis)
            {
                case 0:
                    // Width and height are read on every tick, so each new image matches the
                    // picture box's current size.
                    pbVisual.Image = myVis.CreateSpectrum(stream, pbVisual.Width, pbVisual.Height, Color.Lime, Color.Red, Color.Black, false, false, false);
                    break;
                case 1:
                    pbVisual.Image = myVis.CreateSpectrumBean(stream, pbVisual.Width, pbVisual.Height, Color.Lime, Color.Red, Color.Black, 4, false, false, false);
                    break;
                case 2:
                    pbVisual.Image = myVis.CreateSpectrumWave(stream, pbVisual.Width, pbVisual.Height, Color.Lime, Color.Red, Color.Black, 2, false, false, false);
                    break;
                case 3:
                    pbVisual.Image = myVis.CreateSpectrumEllipse(stream, pbVisual.Width, pbVisual.Height, Color.Lime, Color.Red, Color.Black, 2, 2, false, false, false);
                    break;
                case 4:
                    pbVisual.Image = myVis.CreateSpectrumDot(stream, pbVisual.Width, pbVisual.Height, Color.Lime, Color.Red, Color.Black, 2, 2, false, false, false);
                    break;
                case 5:
                    pbVisual.Image = myVis.CreateSpectrumLine(stream, pbVisual.Width, pbVisual.Height, Color.Lime, Color.Red, Color.Black, 2, 2, false, false, false);
                    break;
                case 6:
                    pbVisual.Image = myVis.CreateSpectrumLinePeak(stream, pbVisual.Width, pbVisual.Height, Color.Lime, Color.Red, Color.White, Color.Black, 2, 3, 2, 5, false, false, false);
                    break;
                case 7:
                    pbVisual.Image = myVis.CreateSpectrumText(stream, pbVisual.Width, pbVisual.Height, Color.Lime, Color.Red, Color.Black, "VP4 Utility Belt      ", false, false, false);
                    break;
                case 8:
                    pbVisual.Image = myVis.CreateWaveForm(stream, pbVisual.Width, pbVisual.Height, Color.Lime, Color.Red, Color.White, Color.Black, 2, false, false, false);
                    break;
            }
            if (lastImage != null && lastImage != pbVisual.Image) lastImage.Dispose();
        }

        // -----------------------------
        // Stop MP3 if closing
        // -----------------------------
        private void frmPreviewMP3_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Same teardown as Stop, so audio does not keep playing after the form has closed.
            if (stream != 0)
            {
                Bass.BASS_StreamFree(stream);
                Bass.BASS_Free();
                stream = 0;
                timerVisual.Enabled = false;
                btnStopMP3.Enabled = false;
                btnPreviewStart.Enabled = true;
            }
            // Closing is never cancelled, whether or not a stream was playing.
            e.Cancel = false;
        }

        // -----------------------------
        // Visual selection
        // -----------------------------
        private void cbVisuals_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 selects Spectrum and index 8 Waveform, matching the case numbers in the tick
            // handler.
            vis = cbVisuals.SelectedIndex;
        }
    }
}
