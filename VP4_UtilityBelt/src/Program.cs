using System;
using System.Windows.Forms;
using EvlaVo;

namespace VP4_UtilityBelt
{
    static class Program
    {
        /// <summary>
        /// Opens the Preview MP3 window on the MP3 named by the first argument, or picked by the user
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : new cMain().browseForFile("Select an MP3 to preview", Environment.SpecialFolder.MyMusic, "MP3 files (*.mp3)|*.mp3");
            if (file == "null") return;
            Application.Run(new frmPreviewMP3 { Tag = file });
        }
    }
}
