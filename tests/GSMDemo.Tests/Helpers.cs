/*
 * What the tests share: a modem folder for the module's stand-in, a person who answers the modal
 * boxes by clicking their buttons, and reflection into the forms' private members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GSMDemo.Tests
{
	/// <summary>
	/// A fresh folder for the module's world, named by GSM_MODEM_DIR; files come in name, text pairs.
	/// Log holds what the stand-ins printed on stderr since.
	/// </summary>
	public sealed class Modem : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "gsmdemo-" + Guid.NewGuid().ToString("N"));
		readonly int stderr;

		[DllImport("libc")] static extern int dup(int fd);
		[DllImport("libc")] static extern int dup2(int fd, int fd2);
		[DllImport("libc")] static extern int open(string path, int flags, int mode);
		[DllImport("libc")] static extern int close(int fd);

		public Modem(params string[] files)
		{
			Directory.CreateDirectory(Dir);
			int log = open(Path.Combine(Dir, "log"), 0x41 | 0x400, 420);	// O_WRONLY | O_CREAT | O_APPEND
			stderr = dup(2);
			dup2(log, 2);
			close(log);
			Environment.SetEnvironmentVariable("GSM_MODEM_DIR", Dir);
			for (int i = 0; i < files.Length; i += 2)
				Write(files[i], files[i + 1]);
			DLGSM.Shutdown();	// a power cycle: port closed, SIM locked, no call
		}

		public void Write(string name, string text) { File.WriteAllText(Path.Combine(Dir, name), text); }
		public string Read(string name) { string p = Path.Combine(Dir, name); return File.Exists(p) ? File.ReadAllText(p) : null; }
		public void Delete(string name) { File.Delete(Path.Combine(Dir, name)); }
		public string Log { get { return Read("log"); } }

		public void Dispose()
		{
			dup2(stderr, 2);
			close(stderr);
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
			{
				if (f is MainForm)
					Person.Exit((MainForm)f);
				f.Dispose();
			}
			Directory.Delete(Dir, true);
		}
	}

	public static class Person
	{
		public static readonly string ExeDir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

		/// <summary>
		/// Starts the program as Main does, with its lost calls file, and runs the first timer tick
		/// (answering the modal boxes it opens with answers).
		/// </summary>
		public static MainForm Start(string lostCalls = "<CALLS />", params Action<Form>[] answers)
		{
			File.WriteAllText(Path.Combine(ExeDir, "LostCalls.xml"), lostCalls);
			MainForm form = new MainForm();
			form.Show();
			Does(() => Call(form, "tRingCheck_Tick", null, EventArgs.Empty), answers);
			return form;
		}

		/// <summary>Closes the main window; the process would end then, so its timers stop.</summary>
		public static void Exit(MainForm form)
		{
			Get<System.Windows.Forms.Timer>(form, "tRingCheck").Enabled = false;
			Get<System.Windows.Forms.Timer>(form, "tSMSCheck").Enabled = false;
			form.Close();
		}

		/// <summary>
		/// Does act, then keeps the program running until each answer has been given, in turn, to
		/// the next modal box that opened, and no modal box is left open.
		/// </summary>
		public static void Does(Action act, params Action<Form>[] answers)
		{
			Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
			HashSet<Form> answered = new HashSet<Form>();
			bool busy = false;
			System.Windows.Forms.Timer person = new System.Windows.Forms.Timer { Interval = 100 };
			person.Tick += delegate
			{
				Form box = Boxes().FirstOrDefault(f => !answered.Contains(f));
				if (box != null && queue.Count > 0 && !busy)
				{
					busy = true;
					answered.Add(box);
					queue.Dequeue()(box);
					busy = false;
				}
			};
			person.Start();
			try
			{
				act();
				Wait(() => queue.Count == 0 && !Boxes().Any());
			}
			finally
			{
				person.Stop();
			}
		}

		/// <summary>Keeps the program running until done holds, for 20 seconds at most.</summary>
		public static void Wait(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!done())
			{
				Assert.True(DateTime.Now < end, "timed out");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		static IEnumerable<Form> Boxes()
		{
			return Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList();
		}

		public static void Click(Control owner, string caption)
		{
			Controls(owner).OfType<Button>().Single(b => b.Text == caption).PerformClick();
		}

		public static void Press(ToolBar bar, int button)
		{
			MethodInfo click = typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic);
			click.Invoke(bar, new object[] { new ToolBarButtonClickEventArgs(bar.Buttons[button]) });
		}

		/// <summary>Types keys at the end of the box as the keyboard would, one WM_CHAR each.</summary>
		public static void Type(TextBox control, string keys)
		{
			control.SelectionStart = control.TextLength;
			MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (char key in keys)
				wndProc.Invoke(control, new object[] { System.Windows.Forms.Message.Create(control.Handle, 0x102, (IntPtr)key, IntPtr.Zero) });
		}

		/// <summary>Clicks the keys of a pad whose captions are the digits, then the caption done.</summary>
		public static void Enter(Form pad, string digits, string done)
		{
			foreach (char digit in digits)
				Click(pad, digit.ToString());
			Click(pad, done);
		}

		public static IEnumerable<Control> Controls(Control owner)
		{
			foreach (Control c in owner.Controls)
			{
				yield return c;
				foreach (Control inner in Controls(c))
					yield return inner;
			}
		}

		public static T Get<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		public static object Call(object owner, string name, params object[] args)
		{
			return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
		}
	}
}
