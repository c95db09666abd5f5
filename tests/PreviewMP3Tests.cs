/*
 * Drives the Preview MP3 program end to end. Each test runs the program's entry point with its
 * arguments, and a WinForms timer applies one step at a time to the frmPreviewMP3 window, then
 * closes that window so the entry point returns. The steps click the start and stop buttons and
 * check which one is enabled. They also switch visuals and check that the picture box is drawn,
 * and they answer the file and error dialogs through Dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Un4seen.Bass;
using VP4_UtilityBelt;
using Xunit;

namespace Tests
{
    public class PreviewMP3Tests
    {
        static readonly string Tone = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "tone.mp3");

        /// <summary>Starts the program with these arguments and runs each step on its window a timer interval apart, then closes it.</summary>
        static void Run(string[] args, params Action<Form>[] steps)
        {
            // The timer stops while a step runs and restarts after it, so a slow step or a step
            // with a modal dialog never gets a second tick on top of it. Ticks that find no window
            // just wait, which covers the time a file dialog is up before the form exists. Once
            // the queue is empty, the next tick closes the form. Two steps therefore mean three
            // ticks at least 250 ms apart.
            Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
            Timer timer = new Timer { Interval = 250 };
            timer.Tick += delegate
            {
                Form form = Application.OpenForms["frmPreviewMP3"];
                if (form == null) return;
                timer.Stop();
                if (queue.Count == 0)
                {
                    form.Close();
                    return;
                }
                queue.Dequeue()(form);
                timer.Start();
            };
            timer.Start();
            // Invoke blocks until Application.Run ends, that is, until the timer closes the form.
            // The finally disposes the timer even when Main throws, so no stray tick reaches the
            // next test.
            try { typeof(frmPreviewMP3).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
            finally { timer.Dispose(); }
        }

        static T Get<T>(Form form, string name) where T : Control
        {
            // Find with true also searches nested controls. When no control has the name, [0]
            // throws, which fails the test.
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// After the click, the stop button must be enabled exactly when the window is playing, and
        /// the start button exactly when it is not.
        /// </summary>
        static void Click(Form form, string button, bool playing)
        {
            Get<Button>(form, button).PerformClick();
            Assert.Equal(playing, Get<Button>(form, "btnStopMP3").Enabled);
            Assert.Equal(!playing, Get<Button>(form, "btnPreviewStart").Enabled);
        }

        /// <summary>
        /// Compares ARGB values, not Colors, because Color equality also compares names and
        /// GetPixel gives unnamed colours. Any pixel other than opaque black counts as drawn.
        /// </summary>
        static bool Drawn(Image image)
        {
            Bitmap bitmap = (Bitmap)image;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y).ToArgb() != Color.Black.ToArgb()) return true;
            return false;
        }

        [Fact]
        public void StartDrawsEachVisualAndStopLetsItPlayAgain()
        {
            // Visuals 0 to 8 of cbVisuals each get two steps. The first selects the visual and
            // clears the picture. The second, one tick later, expects a new image with a non-black
            // pixel. Clearing the picture first keeps the previous visual's image from passing. If
            // no image is drawn, Image stays null and Drawn throws, which also fails the test.
            List<Action<Form>> steps = new List<Action<Form>> { form => Click(form, "btnPreviewStart", true) };
            for (int i = 0; i < 9; i++)
            {
                // A copy of i is needed because the lambdas share the loop variable and would all
                // see 9.
                int visual = i;
                steps.Add(form =>
                {
                    Get<ComboBox>(form, "cbVisuals").SelectedIndex = visual;
                    Get<PictureBox>(form, "pbVisual").Image = null;
                });
                steps.Add(form => Assert.True(Drawn(Get<PictureBox>(form, "pbVisual").Image), "visual " + visual));
            }
            // Stopping and starting again checks that the window can play the same file a second
            // time.
            steps.Add(form => Click(form, "btnStopMP3", false));
            steps.Add(form => Click(form, "btnPreviewStart", true));
            steps.Add(form => Click(form, "btnStopMP3", false));
            Run(new[] { Tone }, steps.ToArray());
        }

        [Fact]
        public void ClosingWhilePlayingFreesBassForANewWindow()
        {
            // The first window is closed while it is still playing. The second start can only
            // succeed if closing that window let go of BASS.
            Run(new[] { Tone }, form => Click(form, "btnPreviewStart", true));
            Run(new[] { Tone }, form => Click(form, "btnPreviewStart", true));
        }

        [Fact]
        public void WithoutAnArgumentTheStartAsksForTheFile()
        {
            // Mono's My Music folder, where the file dialog opens
            Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", Path.GetDirectoryName(Tone));
            // Cancel makes browseForFile give "null", so Main returns without a window. Run's
            // timer never finds a form, and Run ends when Main does.
            Dialog.Answer(() => { Run(new string[0]); return ""; }, "Select an MP3 to preview", "Cancel");
            // Typing Tone into the dialog and clicking Open must bring up the window with that
            // path in tbMP3File.
            Dialog.Answer(() => { Run(new string[0], form => Assert.Equal(Tone, Get<TextBox>(form, "tbMP3File").Text)); return ""; }, "Select an MP3 to preview", "Open", Tone);
        }

        [Fact]
        public void AFileThatIsNotAnMp3ShowsTheErrorBoxAndFreesBass()
        {
            // An empty temporary file serves as a file that is not an MP3.
            string text = Path.GetTempFileName();
            string shown = null;
            try
            {
                // The click opens a modal message box, so it runs inside WhenOpen. WhenOpen finds
                // the box by its caption, reads its text through Mono's private msgbox_text field
                // and closes it. Run's timer stays stopped for this whole step.
                Run(new[] { text }, form => Dialog.WhenOpen(() => { Get<Button>(form, "btnPreviewStart").PerformClick(); return 0; },
                    box => box.Text == "Error playing MP3!",
                    box =>
                    {
                        shown = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                        box.Close();
                    }),
                    form =>
                    {
                        // After the failure, the window must be back in its stopped state.
                        Assert.True(Get<Button>(form, "btnPreviewStart").Enabled);
                        Assert.False(Get<Button>(form, "btnStopMP3").Enabled);
                    });
                // A normal start must still work afterwards, so the failed file must not leave
                // BASS unusable.
                Run(new[] { Tone }, form => Click(form, "btnPreviewStart", true));
            }
            finally
            {
                // in case a failed stream left BASS initialised
                Bass.BASS_Free();
                File.Delete(text);
            }
            // This check comes after the finally, so the file is deleted and BASS is freed even
            // when it fails. If the box never appeared, shown stays null.
            Assert.Equal("BASS_ERROR_FILEFORM", shown);
        }
    }
}
