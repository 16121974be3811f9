/*
 * What the tests share: a modem folder for the module's stand-in, a person who answers the modal
 * boxes by clicking their buttons, and reflection into the forms' private members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GSMDemo.Tests
{
	/// <summary>
	/// A fresh folder for the module's world, named by GSM_MODEM_DIR; files come in name, text pairs.
	/// </summary>
	public sealed class Modem : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "gsmdemo-" + Guid.NewGuid().ToString("N"));

		public Modem(params string[] files)
		{
			Directory.CreateDirectory(Dir);
			Environment.SetEnvironmentVariable("GSM_MODEM_DIR", Dir);
			for (int i = 0; i < files.Length; i += 2)
				Write(files[i], files[i + 1]);
			DLGSM.Shutdown();	// a power cycle: port closed, SIM locked, no call
		}

		public void Write(string name, string text) { File.WriteAllText(Path.Combine(Dir, name), text); }
		public string Read(string name) { string p = Path.Combine(Dir, name); return File.Exists(p) ? File.ReadAllText(p) : null; }
		public void Delete(string name) { File.Delete(Path.Combine(Dir, name)); }

		public void Dispose()
		{
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
				f.Dispose();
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

		/// <summary>
		/// Does act, then keeps the program running until each answer has been given, in turn, to
		/// the next modal box that opened, and no modal box is left open.
		/// </summary>
		public static void Does(Action act, params Action<Form>[] answers)
		{
			Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
			HashSet<Form> answered = new HashSet<Form>();
			System.Windows.Forms.Timer person = new System.Windows.Forms.Timer { Interval = 100 };
			person.Tick += delegate
			{
				Form box = Boxes().FirstOrDefault(f => !answered.Contains(f));
				if (box != null && queue.Count > 0)
				{
					answered.Add(box);
					queue.Dequeue()(box);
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
