using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InkWars;
using X3D;

/// <summary>
/// Runs the program as a user starts it: MainForm.Main on its own thread, in a fresh copy of the
/// program's folder, and hands it clicks and keys through the form's own event handlers. It is a
/// MarshalByRefObject: each run has an AppDomain of its own, as a process has its own statics, so
/// runs follow each other and two copies run side by side. Checks run in the copy's domain (Eval).
/// </summary>
public class GameRun : MarshalByRefObject
{
	Thread thread;
	public string Folder, Failure;

	public static string NewFolder()
	{
		string from = AppDomain.CurrentDomain.BaseDirectory, to = Path.Combine(Path.GetTempPath(), "inkwars-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(to, file.Substring(from.Length).TrimStart('/'));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		return to;
	}

	/// <summary>A program folder whose PlayerSettings.xml names the player and the port.</summary>
	public static string NewFolder(string player, int port)
	{
		string folder = NewFolder();
		PlayerSettings settings = new PlayerSettings();
		settings.PlayerName = player;
		settings.Port = port;
		using (FileStream file = File.Create(Path.Combine(folder, "PlayerSettings.xml")))
			new System.Xml.Serialization.XmlSerializer(typeof(PlayerSettings)).Serialize(file, settings);
		return folder;
	}

	/// <summary>The text of the notice the current mode's HUD shows, or null.</summary>
	public static string Notice()
	{
		object hud = Get(enGameForm.CurrentGameMode, "HUD");
		if (!(bool)Get(hud, "showError"))
			return null;
		return ((Microsoft.Samples.DirectX.UtilityToolkit.StaticText)Get(hud, "errorStatic")).GetTextCopy();
	}

	public static GameRun Launch()
	{
		return Launch(NewFolder());
	}

	public static GameRun Launch(string folder)
	{
		AppDomainSetup setup = new AppDomainSetup();
		setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
		for (int attempt = 1; ; attempt++)
		{
			AppDomain domain = AppDomain.CreateDomain("copy" + Guid.NewGuid().ToString("N"), null, setup);
			GameRun run = (GameRun)domain.CreateInstanceAndUnwrap(typeof(GameRun).Assembly.FullName, typeof(GameRun).FullName);
			try
			{
				return run.Start(folder);
			}
			catch (Exception e)
			{
				// Now and then Mono's X11 layer fails to open the display in a new domain: try again.
				if (attempt == 3 || !e.Message.Contains("Could not open display"))
					throw;
			}
		}
	}

	public GameRun Start(string folder)
	{
		Folder = folder;
		Directory.SetCurrentDirectory(folder);
		MethodInfo main = typeof(MainForm).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
		thread = new Thread(delegate() {
			try { main.Invoke(null, new object[] { new string[0] }); }
			catch (Exception e) { Failure = e.ToString(); }
		});
		thread.SetApartmentState(ApartmentState.STA);
		thread.Start();
		WaitFor("StartGameMode");
		return this;
	}

	public bool Ended { get { return thread.Join(0); } }

	/// <summary>The current mode's type name, read between frames once its loading is over ("" before).</summary>
	public string Mode
	{
		get
		{
			if (enGameForm.CurrentGameMode == null || Ended)
				return "";
			return (string)Eval(() => {
				bool loading = (bool)Get(enGameForm.Instance, "m_provideLoadingScreen");
				return loading ? "" : enGameForm.CurrentGameMode.GetType().Name;
			});
		}
	}

	public void WaitFor(string mode)
	{
		Until(delegate { return Ended || Mode == mode; }, 60);
		if (Mode != mode)
			throw new Exception("Mode " + mode + " not reached; mode is " + Mode + " " + Failure);
	}

	public bool WaitForEnd()
	{
		return thread.Join(60000);
	}

	public static void Until(Func<bool> done, int seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done() && DateTime.Now < end)
			Thread.Sleep(50);
	}

	/// <summary>Runs an action on the program's thread, between two of its frames.</summary>
	public void OnGameThread(Action action)
	{
		IAsyncResult call;
		try
		{
			call = MainForm.Instance.BeginInvoke(action);
		}
		catch (InvalidOperationException)
		{
			// the program has closed its window: it is ending
			if (Ended || MainForm.Instance.IsDisposed || !MainForm.Instance.IsHandleCreated)
				return;
			throw;
		}
		Until(() => call.IsCompleted || Ended, 30);
		if (call.IsCompleted)
			MainForm.Instance.EndInvoke(call);
		else if (!Ended)
			throw new TimeoutException("The program did not take the call " + Failure);
	}

	public object Eval(Func<object> read)
	{
		object result = null;
		OnGameThread(() => result = read());
		return result;
	}

	void Raise(string handler, EventArgs e)
	{
		OnGameThread(delegate {
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MainForm.Instance, new object[] { e });
		});
	}

	public void Click(int x, int y)
	{
		Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
		Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		Thread.Sleep(100);
	}

	public void Drag(MouseButtons button, int x0, int y0, int x1, int y1)
	{
		Raise("OnMouseDown", new MouseEventArgs(button, 1, x0, y0, 0));
		for (int i = 1; i <= 10; i++)
			Raise("OnMouseMove", new MouseEventArgs(button, 0, x0 + (x1 - x0) * i / 10, y0 + (y1 - y0) * i / 10, 0));
		Raise("OnMouseUp", new MouseEventArgs(button, 1, x1, y1, 0));
	}

	/// <summary>A key as the form gets it: down, its character (if any), up.</summary>
	public void Key(Keys key, char c = '\0')
	{
		Raise("OnKeyDown", new KeyEventArgs(key));
		if (c != '\0')
			Raise("OnKeyPress", new KeyPressEventArgs(c));
		Raise("OnKeyUp", new KeyEventArgs(key));
		Thread.Sleep(100);
	}

	public void Type(string text)
	{
		foreach (char c in text)
			Raise("OnKeyPress", new KeyPressEventArgs(c));
	}

	public static object Get(object target, string field)
	{
		Type type = target is Type ? (Type)target : target.GetType();
		for (; type != null; type = type.BaseType)
		{
			FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
			if (info != null)
				return info.GetValue(target is Type ? null : target);
		}
		throw new MissingFieldException(field);
	}
}
