/*
 * Drives the serial port instrument end to end and checks two of its helpers. Each test gets its
 * own temporary folder, made by the constructor and deleted by Dispose. The main test compiles the
 * shim into that folder with gcc and has socat open a pseudo-terminal linked there. It then writes
 * a C# script that uses the instrument and runs it in the csharp shell with the shim preloaded
 * through Start. A background thread reads the instrument's line from socat's output with
 * ReadLine, the test answers, and both sides are checked. The other tests cover VFRemoting's
 * server address rule and Connect when offline or when the port cannot be opened.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 036: the serial port instrument. socat gives it a pseudo-terminal whose far end is the
	/// test, standing in for the device. Mono cannot open a pseudo-terminal as a serial port
	/// (the modem line ioctls fail with ENOTTY), so the instrument runs in a Mono C# shell started
	/// with a small ioctl shim preloaded. Needs gcc, socat and csharp (mono-complete).
	/// </summary>
	public class SerialPortTests : IDisposable
	{
		/// <summary>
		/// The GUID in "N" form has no hyphens, and xUnit builds a new instance for each test, so
		/// no two tests share a folder.
		/// </summary>
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "SerialPortTests_" + Guid.NewGuid().ToString("N"));

		public SerialPortTests() { Directory.CreateDirectory(m_Dir); }

		/// <summary>
		/// Deletes recursively, taking the shim, its source, the script and the port link with it.
		/// </summary>
		public void Dispose() { Directory.Delete(m_Dir, true); }

		/// <summary>
		/// Modem line ioctls on a pseudo-terminal succeed with no lines set instead of failing.
		/// </summary>
		private const string IoctlShim = @"#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
int ioctl(int fd, unsigned long req, ...) {
  static int (*real)(int, unsigned long, ...);
  va_list ap; va_start(ap, req); void *arg = va_arg(ap, void *); va_end(ap);
  if (!real) real = dlsym(RTLD_NEXT, ""ioctl"");
  int r = real(fd, req, arg);
  if (r == -1 && errno == ENOTTY && (req == TIOCMGET || req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC)) {
    if (req == TIOCMGET) *(int *)arg = 0;
    return 0;
  }
  return r;
}";

		private static Process Start(string file, string arguments, string preload)
		{
			// All three streams are redirected so the test can feed socat and read the
			// instrument's output and errors; redirection and custom environment variables both
			// need UseShellExecute off.
			ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			// A null preload leaves LD_PRELOAD as inherited, which is how gcc and socat are
			// started.
			if (preload != null)
				info.EnvironmentVariables["LD_PRELOAD"] = preload;
			return Process.Start(info);
		}

		private static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			// Reads single bytes from the raw stream, so nothing past the newline is taken; end of
			// stream (-1) also ends the line.
			for (int b = stream.ReadByte(); b != -1 && b != '\n'; b = stream.ReadByte())
				line.Append((char)b);
			// Each byte becomes one char, so only single-byte text comes through intact; "ATT
			// 3.5\r\n" yields "ATT 3.5".
			return line.ToString().TrimEnd('\r');
		}

		// Job 8: lines written to and read from a serial port
		[Fact]
		public void SerialPort_LinesWrittenToAndReadFromDevice()
		{
			string shim = Path.Combine(m_Dir, "ptyshim.so");
			File.WriteAllText(shim + ".c", IoctlShim);
			// -shared -fPIC builds a library the loader can preload, and -ldl supplies dlsym; a
			// non-zero exit fails the test with gcc's error output.
			using (Process gcc = Start("gcc", "-shared -fPIC -o " + shim + " " + shim + ".c -ldl", null))
			{
				gcc.WaitForExit();
				Assert.True(gcc.ExitCode == 0, gcc.StandardError.ReadToEnd());
			}
			// socat joins the pseudo-terminal to its standard input and output, the device's end.
			string port = Path.Combine(m_Dir, "ttyInstrument");
			using (Process socat = Start("socat", "pty,raw,echo=0,link=" + port + " STDIO", null))
			{
				try
				{
					// Waits at most 50 × 100 ms = 5 s for socat to create the link; if it never
					// appears the test goes on and fails at Connect.
					for (int i = 0; i < 50 && !File.Exists(port); i++)
						Thread.Sleep(100);
					// The CodeBase URI is turned into a local path: the folder the instrument
					// assemblies were built into, used for the -r: references.
					string bin = Path.GetDirectoryName(new Uri(typeof(VFSerialPortInstrument).Assembly.CodeBase).LocalPath);
					string script = Path.Combine(m_Dir, "Instrument.csx");
					// Offline is cleared first because an offline instrument's Connect does
					// nothing, as the last test shows; the reply is printed with a "reply: "
					// prefix so stdout can be matched.
					File.WriteAllText(script, "var box = new TelbeRen.ValiFrame.Instruments.VFSerialPortInstrument(\"ISI Box\", \"Silicon Labs\");\n"
						+ "box.Offline = false;\nbox.Connect(\"" + port + "\", TimeSpan.FromSeconds(5), false, false);\nbox.OpenPort();\n"
						+ "box.WriteLine(\"ATT 3.5\");\nConsole.WriteLine(\"reply: \" + box.ReadLine().Trim());\nbox.Disconnect();\n");
					string references = string.Join(" ", new[] { "TelbeRen.ValiFrame.Base.dll", "TelbeRen.ValiFrame.Instruments.dll",
						"TelbeRen.ValiFrame.Instruments.SerialPort.dll" }.Select(dll => "-r:" + Path.Combine(bin, dll)));
					using (Process instrument = Start("csharp", references + " " + script, shim))
					{
						string written = null;
						// Background, so a read that never ends cannot keep the test process
						// alive.
						Thread reader = new Thread(() => written = ReadLine(socat.StandardOutput.BaseStream)) { IsBackground = true };
						reader.Start();
						// Polls for up to 200 × 100 ms = 20 s and stops early when the line has
						// been read or the csharp shell has exited.
						for (int i = 0; i < 200 && !reader.Join(100) && !instrument.HasExited; i++)
						{
						}
						bool answered = !reader.IsAlive;
						if (answered)
						{
							// The reply is sent only after the instrument's line arrived, and its
							// "\n" is what ends the instrument's ReadLine.
							socat.StandardInput.Write("3.5\n");
							socat.StandardInput.Flush();
						}
						bool exited = instrument.WaitForExit(20000);
						if (!exited)
							instrument.Kill();
						// The second wait makes sure a killed process has ended before its streams
						// are read to the end.
						instrument.WaitForExit();
						string errors = instrument.StandardError.ReadToEnd();
						// Assertions come after the process is settled so each failure message can
						// carry the shell's error output.
						Assert.True(answered, "no line from the instrument: " + errors);
						Assert.Equal("ATT 3.5", written);
						Assert.True(exited && instrument.ExitCode == 0, errors);
						Assert.Equal("reply: 3.5", instrument.StandardOutput.ReadToEnd().Trim());
					}
				}
				finally
				{
					if (!socat.HasExited)
						socat.Kill();
				}
			}
		}

		/// <summary>
		/// Only a bare host name counts as a server; COM names, device paths, the empty string,
		/// "autodetect" and a port@host form are all rejected.
		/// </summary>
		[Theory]
		[InlineData("COM5", false)]
		[InlineData("/dev/ttyUSB0", false)]
		[InlineData("", false)]
		[InlineData("autodetect", false)]
		[InlineData("com3@labpc", false)]
		[InlineData("labpc", true)]
		public void Remoting_OnlyHostNamesRouteToServer(string address, bool server)
		{
			Assert.Equal(server, VFRemoting.IsValidServerAddress(address));
		}

		[Fact]
		public void Connect_OfflineDoesNothingAndUnopenablePortLeavesInstrumentUnconnected()
		{
			// A new instrument is offline, so this Connect neither connects nor takes the address.
			VFSerialPortInstrument box = new VFSerialPortInstrument("ISI Box", "Silicon Labs");
			string missing = Path.Combine(m_Dir, "ttyMissing");
			box.Connect(missing, TimeSpan.FromSeconds(1), false, false);
			Assert.False(box.Connected);
			Assert.NotEqual(missing, box.Address);

			box.Offline = false;
			// Online, a missing device path throws an IOException subtype and leaves the
			// instrument unconnected, after which OpenPort throws InvalidOperationException.
			Assert.ThrowsAny<IOException>(() => box.Connect(missing, TimeSpan.FromSeconds(1), false, false));
			Assert.False(box.Connected);
			Assert.Throws<InvalidOperationException>(() => box.OpenPort());
			// "autodetect" is handled as its own case and fails with a message of its own.
			Exception autodetect = Assert.ThrowsAny<Exception>(() => box.Connect("autodetect", TimeSpan.FromSeconds(1), false, false));
			Assert.StartsWith("Could not autodetect virtual serial port", autodetect.Message);
			Assert.False(box.Connected);
		}
	}
}
