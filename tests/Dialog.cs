using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Acts on the modal window that a call opens, from a WinForms Timer: Mono's dialogs are Forms in Application.OpenForms.
    /// </summary>
    static class Dialog
    {
        public static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        public static T WhenOpen<T>(Func<T> call, Func<Form, bool> isDialog, Action<Form> act)
        {
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(isDialog);
                if (dialog == null) return;
                timer.Stop();
                act(dialog);
            };
            timer.Start();
            try { return call(); }
            finally { timer.Dispose(); }
        }

        /// <summary>Checks that the dialog shows the text, types the file name if any, and clicks the button.</summary>
        public static string Answer(Func<string> call, string text, string button, string fileName = null)
        {
            return WhenOpen(call, f => f.Modal, dialog =>
            {
                Assert.Contains(text, new[] { dialog.Text }.Concat(All(dialog).Select(c => c.Text)));
                if (fileName != null) All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                ((Button)All(dialog).First(c => c.Text == button)).PerformClick();
            });
        }
    }
}
