using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Conan_Stats.Tests
{
    /// <summary>
    /// Works the program's forms as a user does: finds controls by name, and answers the forms
    /// and message boxes that open while a modal form runs its loop.
    /// </summary>
    class Ui : IDisposable
    {
        private Timer gTimer;
        private Stopwatch gWatch;
        private Func<Form, bool> gAnswer;

        /// <summary>
        /// Captions of the message boxes closed, in order.
        /// </summary>
        public List<string> Messages = new List<string>();

        /// <summary>
        /// Answer is called with each open form every 100 ms; message boxes are closed. After 30
        /// seconds every form is closed, so a test that waits in vain ends.
        /// </summary>
        public Ui(Func<Form, bool> Answer)
        {
            gAnswer = Answer;
            gWatch = Stopwatch.StartNew();
            gTimer = new Timer();
            gTimer.Interval = 100;
            gTimer.Tick += OnTick;
            gTimer.Start();
        }

        public static T Find<T>(Control Parent, string Name) where T : Control
        {
            return (T)Parent.Controls.Find(Name, true).Single();
        }

        /// <summary>
        /// Clicks once the timer's tick is over, so a message box the click opens is answered too.
        /// </summary>
        public static void Click(Button Target)
        {
            Target.BeginInvoke(new MethodInvoker(Target.PerformClick));
        }

        public static void ClickMenu(Form Window, string Menu, string Item)
        {
            MenuStrip Strip = Window.Controls.OfType<MenuStrip>().Single();
            ((ToolStripMenuItem)Strip.Items[Menu]).DropDownItems[Item].PerformClick();
        }

        /// <summary>
        /// Lets the window work until the condition holds, for at most 15 seconds.
        /// </summary>
        public static void WaitFor(Func<bool> Condition)
        {
            Stopwatch Watch = Stopwatch.StartNew();
            while (!Condition())
            {
                Assert.True(Watch.Elapsed.TotalSeconds < 15, "waited in vain");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            foreach (Form OpenForm in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (OpenForm.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add(OpenForm.Text);
                    OpenForm.Close();
                }
                else if (gWatch.Elapsed.TotalSeconds > 30)
                    OpenForm.Close();
                else if (OpenForm.Visible)
                    gAnswer(OpenForm);
            }
        }

        public void Dispose()
        {
            gTimer.Dispose();
        }
    }
}
