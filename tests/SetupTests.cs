using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using ObveRel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The stand-ins in stubs/ must be first on PATH: each test reads what they log in a fresh current folder.
public class SetupTests : IDisposable
{
	const string OSDKey = @"Software\LGE\OSD";
	const string ZugKey = @"Software\GALRALIO\ZugPowerConfig";
	static readonly string[] Users = { "TestUserA", "TestUserB", "TestUserC" };

	public SetupTests()
	{
		Environment.CurrentDirectory = Directory.CreateDirectory(
			Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
	}

	public void Dispose()
	{
		Registry.CurrentUser.DeleteSubKeyTree(OSDKey, false);
		foreach (string user in Users)
		{
			Registry.Users.DeleteSubKeyTree(user, false);
		}
	}

	// Waits a bounded time for the stand-in msiexec to have logged the given number of lines.
	static string[] Log(int count)
	{
		for (int i = 0; i < 100 && (!File.Exists("msiexec.log") || File.ReadAllLines("msiexec.log").Length < count); i++)
		{
			Thread.Sleep(100);
		}
		return File.Exists("msiexec.log") ? File.ReadAllLines("msiexec.log") : new string[0];
	}

	[Fact]
	public void WindowEndsHotKeyRemovesKeyAndInstallsRuntimeThenPackage()
	{
		File.Copy("/bin/sleep", "HotKey");
		Process hotKey = Process.Start(Path.GetFullPath("HotKey"), "60");
		Registry.CurrentUser.CreateSubKey(OSDKey).Close();

		OSDSetup.Main(new string[0]);

		Assert.True(hotKey.WaitForExit(5000));
		Assert.Null(Registry.CurrentUser.OpenSubKey(OSDKey));
		Assert.Equal(new[] { "/i VCRedist.msi /quiet", "/i OnScreenDisplay.msi" }, Log(2));
	}

	[Theory]
	[InlineData("/s", new[] { "/i VCRedist.msi /quiet", "/i OnScreenDisplay.msi /quiet" })]
	[InlineData("/Update", new[] { "/favms OnScreenDisplay.msi /quiet /norestart" })]
	[InlineData("/UNINSTALL", new[] { "/uninstall OnScreenDisplay.msi /passive" })]
	public void SwitchesRunSilentlyAndRemoveKeyWithSubkeys(string option, string[] expected)
	{
		Registry.CurrentUser.CreateSubKey(OSDKey + @"\Sub").Close();

		OSDSetup.Main(new[] { option });

		Assert.Equal(expected, Log(expected.Length));
		Assert.Null(Registry.CurrentUser.OpenSubKey(OSDKey));
	}

	[Fact]
	public void SetupTypeOutsideRangeRunsInteractiveInstall()
	{
		OSDSetup setup = new OSDSetup();
		setup.StartOSDSetup(5);
		setup.StartOSDSetup(0);

		Assert.Equal(new[] { "/i OnScreenDisplay.msi", "/i OnScreenDisplay.msi" }, Log(2));
	}

	[Fact]
	public void LauncherRemovesProductKeyOfEveryUserAndInstallsQuietly()
	{
		Registry.Users.CreateSubKey(Users[0] + @"\" + ZugKey + @"\Sub").Close();
		Registry.Users.CreateSubKey(Users[1] + @"\" + ZugKey).Close();
		Registry.Users.CreateSubKey(Users[2] + @"\Software\GALRALIO\Other").Close();

		ZugPowerConfigSetupLauncher.Main(new[] { "/S" });

		Assert.Null(Registry.Users.OpenSubKey(Users[0] + @"\" + ZugKey));
		Assert.Null(Registry.Users.OpenSubKey(Users[1] + @"\" + ZugKey));
		Assert.NotNull(Registry.Users.OpenSubKey(Users[2] + @"\Software\GALRALIO\Other"));
		Assert.Equal(new[] { "/i ZugPowerConfigSetup.msi /quiet" }, Log(1));
	}

	[Fact]
	public void LauncherWithoutSwitchInstallsInteractively()
	{
		ZugPowerConfigSetupLauncher.Main(new string[0]);

		Assert.Equal(new[] { "/i ZugPowerConfigSetup.msi" }, Log(1));
	}
}
