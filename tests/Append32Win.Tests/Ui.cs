/*
 * Runs each test on its own STA thread with a WinForms timer. While that thread pumps messages,
 * the timer answers any visible modal dialog every 50 ms and records its text, so handlers that
 * show message boxes return without a user. Tests open MainForm through Open, call private
 * handlers with Click, read private fields with Get and load stored data with Server. The assembly
 * attribute turns off parallel runs, because tests share the saved settings,
 * BaseSettings<Settings>.Instance and Application.OpenForms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Resto.Transfer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Append32Win.Tests
{
    /// <summary>
    /// Главное окно в потоке STA: вызов обработчиков и ответы на диалоги, как пользователь
    /// </summary>
    internal sealed class Ui
    {
        /// <summary>
        /// Binding flags that reach the form's private instance handlers and fields.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Тексты закрытых диалогов
        /// </summary>
        public readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Ответ на вопрос
        /// </summary>
        public DialogResult Answer = DialogResult.Yes;

        /// <summary>
        /// Свой ответ теста на диалог: true, если диалог обработан
        /// </summary>
        public Func<Form, bool> Dialog = form => false;

        public static void Run(Action<Ui> test)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                var ui = new Ui();
                using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    timer.Tick += (sender, e) => ui.AnswerDialogs();
                    timer.Start();
                    try
                    {
                        test(ui);
                    }
                    catch (Exception e)
                    {
                        // The test's exception is kept, and all forms are still disposed before
                        // the thread ends.
                        error = e;
                    }

                    // Forms are copied to a list first, because disposing them changes OpenForms
                    // during enumeration.
                    Application.OpenForms.Cast<Form>().ToList().ForEach(form => form.Dispose());
                }
            });
            // The apartment state must be set before Start, since WinForms dialogs need an STA
            // thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                // The exception is rethrown on the calling thread with its original stack trace,
                // so the failure shows up in the test runner.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Сохранить локальные настройки с новым сервером и открыть главное окно
        /// </summary>
        public MainForm Open(Action<Settings> configure)
        {
            Settings.Initialize();
            // A unique server address per test keeps each test's stored server data apart.
            var settings = new Settings { ServerRmsUrl = "http://rms-" + Guid.NewGuid().ToString("N") };
            configure(settings);
            BaseSettings<Settings>.Save(settings);
            var form = new MainForm();
            form.Show();
            // DoEvents processes the messages queued by Show before the test continues.
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Вызвать обработчик окна
        /// </summary>
        public static void Click(MainForm form, string handler)
        {
            // The form is passed as sender; a wrong handler name makes GetMethod return null, and
            // the call then throws.
            typeof(MainForm).GetMethod(handler, Private).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, Private).GetValue(owner);
        }

        /// <summary>
        /// Данные сервера текущих настроек
        /// </summary>
        public static RmsServerData Server()
        {
            return RmsServerData.Load(BaseSettings<Settings>.Instance.ServerRmsUrl);
        }

        private void AnswerDialogs()
        {
            // Only modal visible forms are answered, so the main window is skipped; the list is
            // copied because closing dialogs changes OpenForms.
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
            {
                // A dialog handled by the test, or one with a disabled button, stays open and
                // unrecorded, and it is checked again on the next tick.
                if (Dialog(form) || form.Controls.OfType<Button>().Any(b => !b.Enabled))
                {
                    continue;
                }

                Messages.Add(TextOf(form));
                // Message boxes get Answer, Yes by default, and other dialogs get OK; setting
                // DialogResult closes the modal form.
                form.DialogResult = form.GetType().Name == "MessageBoxForm" ? Answer : DialogResult.OK;
            }
        }

        private static string TextOf(Control control)
        {
            // A message box keeps its text in the private msgbox_text field, which is read when
            // the control's type has it.
            var message = control.GetType().GetField("msgbox_text", Private);
            if (message != null)
            {
                return (string)message.GetValue(control);
            }

            var list = control as ListView;
            // Otherwise a list view gives its second column joined with newlines, a text box gives
            // its text, and child texts are appended recursively; for example, a dialog whose only
            // child is a text box holding x yields x.
            var text = list != null ? string.Join("\n", list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text))
                : control is TextBox ? control.Text : string.Empty;
            return text + string.Concat(control.Controls.Cast<Control>().Select(TextOf));
        }
    }
}
