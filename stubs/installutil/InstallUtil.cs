// Stand-in for the .NET Framework's InstallUtil.exe, which runs an MSI's installer classes.
// Mono's own installutil.exe calls Install even when asked to uninstall, so this one is used
// here instead. For each [RunInstaller(true)] Installer in the assembly it calls Install then
// Commit (Rollback when Install throws), or, with /u or /uninstall, Uninstall.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

static class InstallUtil
{
	static int Main(string[] args)
	{
		bool fUninstall = Array.Exists(args, a => a == "/u" || a == "/uninstall");
		string stAssembly = Array.Find(args, File.Exists);
		if (stAssembly == null)
		{
			Console.Error.WriteLine("Usage: InstallUtil.exe [/u] ASSEMBLY");
			return 1;
		}

		foreach (Type type in Assembly.LoadFrom(stAssembly).GetTypes())
		{
			RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
			if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
				continue;

			Installer installer = (Installer)Activator.CreateInstance(type);
			installer.Context = new InstallContext(null, args);
			IDictionary state = new Hashtable();
			if (fUninstall)
			{
				installer.Uninstall(state);
			}
			else
			{
				try
				{
					installer.Install(state);
				}
				catch
				{
					installer.Rollback(state);
					throw;
				}
				installer.Commit(state);
			}
		}
		return 0;
	}
}
