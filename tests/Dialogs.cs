using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Privolix.Tests
{
    /// <summary>
    /// Answers the modal dialogs a call shows, in order: each step waits for a form of its type
    /// to be open, then works it as a user would.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        private readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> m_Steps = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        private readonly Timer m_Timer = new Timer();
        private readonly List<string> m_Seen = new List<string>();
        private Form m_Seeing;

        internal Dialogs()
        {
            this.m_Timer.Interval = 50;
            this.m_Timer.Tick += this.Tick;
            this.m_Timer.Start();
        }

        /// <summary>The text of each dialog answered, in order.</summary>
        internal IList<string> Seen
        {
            get { return this.m_Seen; }
        }

        /// <summary>Answers the next open form that matches.</summary>
        internal Dialogs Then(Func<Form, bool> match, Action<Form> answer)
        {
            this.m_Steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(match, answer));
            return this;
        }

        internal Dialogs Then<T>(Action<T> answer) where T : Form
        {
            this.m_Steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(form => form is T, form => answer((T)form)));
            return this;
        }

        /// <summary>Answers a message box (a form of Mono's) with its first button.</summary>
        internal Dialogs ThenMessageBox()
        {
            this.m_Steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(form => form.GetType().Name == "MessageBoxForm", form => Click(form, null)));
            return this;
        }

        internal static string Text(Control parent, string name)
        {
            return parent.Controls.Find(name, true)[0].Text;
        }

        internal static void Type(Control parent, string name, string text)
        {
            parent.Controls.Find(name, true)[0].Text = text;
        }

        /// <summary>Clicks the named button, or the form's first button.</summary>
        internal static void Click(Control parent, string name)
        {
            Button button = name == null ? Buttons(parent).First() : (Button)parent.Controls.Find(name, true)[0];
            button.PerformClick();
        }

        private static IEnumerable<Button> Buttons(Control parent)
        {
            return All(parent).OfType<Button>();
        }

        /// <summary>Every control in the parent, at any depth.</summary>
        internal static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control inner in All(child))
                {
                    yield return inner;
                }
            }
        }

        private void Tick(object sender, EventArgs e)
        {
            if (this.m_Steps.Count == 0)
            {
                return;
            }
            KeyValuePair<Func<Form, bool>, Action<Form>> step = this.m_Steps.Peek();
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(open => open.Visible && step.Key(open));
            // A form is answered on the tick after it is first seen, once it has finished showing.
            if (form != null && form != this.m_Seeing)
            {
                this.m_Seeing = form;
            }
            else if (form != null)
            {
                this.m_Steps.Dequeue();
                // Mono's message box keeps its text in a field rather than a label.
                FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                this.m_Seen.Add(form.Text + ": " + (message != null ? message.GetValue(form) : string.Join(" ", form.Controls.Cast<Control>().Where(c => c is Label).Select(c => c.Text))));
                // Run after this tick returns: an answer that opens another modal dialog must not
                // hold the timer that answers it.
                form.BeginInvoke(step.Value, form);
            }
        }

        public void Dispose()
        {
            this.m_Timer.Dispose();
            if (this.m_Steps.Count > 0)
            {
                throw new InvalidOperationException(this.m_Steps.Count + " dialogs did not show");
            }
        }
    }
}
