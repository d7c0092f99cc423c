using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DORLANIA.Tests
{
    /// <summary>
    /// Answers, in turn, the Mono dialogs and message boxes that a call shows: a path is typed and
    /// accepted, "" is accepted as it stands, null (or no answer left) cancels. Shown holds each
    /// dialog's title or each message box's text. Forms open before it are left alone.
    /// </summary>
    sealed class DialogAnswers : IDisposable
    {
        public readonly List<string> Shown = new List<string>();
        readonly Queue<string> answers;
        readonly Timer timer = new Timer { Interval = 100 };
        readonly List<Form> answered = new List<Form>();

        public DialogAnswers(params string[] answers)
        {
            this.answers = new Queue<string>(answers);
            foreach (Form open in Application.OpenForms)
            {
                answered.Add(open);
            }
            timer.Tick += delegate
            {
                if (Application.OpenForms.Count == 0) return;
                Form form = Application.OpenForms[Application.OpenForms.Count - 1];
                if (!form.Visible || answered.Contains(form)) return;
                answered.Add(form);
                FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Shown.Add(message != null ? (string)message.GetValue(form) : form.Text);
                string answer = this.answers.Count > 0 ? this.answers.Dequeue() : null;
                IButtonControl button = answer == null ? form.CancelButton ?? form.AcceptButton : form.AcceptButton;
                form.BeginInvoke((Action)delegate
                {
                    if (!string.IsNullOrEmpty(answer)) form.ActiveControl.Text = answer;
                    button.PerformClick();
                });
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
