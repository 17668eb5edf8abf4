using System;
using System.Collections.Generic;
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
	/// Part 015: the variable ISI box on part 036's serial port. A socat pseudo-terminal pair stands
	/// in for the cable, the test answers as the box on its far end. As in SerialPortTests the driver
	/// runs in a Mono C# shell with a shim preloaded: modem line ioctls on a pseudo-terminal succeed,
	/// and flushing the output keeps the lines socat has not passed on yet (the driver flushes before
	/// every write). Needs gcc, socat and csharp (mono-complete).
	/// </summary>
	public class MiritroVariableIsiTests : IDisposable
	{
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "MiritroVariableIsiTests_" + Guid.NewGuid().ToString("N"));

		public MiritroVariableIsiTests() { Directory.CreateDirectory(m_Dir); }

		public void Dispose() { Directory.Delete(m_Dir, true); }

		private const string Shim = @"#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>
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
}
int tcflush(int fd, int queue) {
  static int (*real)(int, int);
  if (!real) real = dlsym(RTLD_NEXT, ""tcflush"");
  char *name = ttyname(fd);
  if (queue == TCOFLUSH && name && strncmp(name, ""/dev/pts/"", 9) == 0)
    return 0;
  return real(fd, queue);
}";

		private static Process Start(string file, string arguments, string preload)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			if (preload != null)
				info.EnvironmentVariables["LD_PRELOAD"] = preload;
			return Process.Start(info);
		}

		private static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) != -1 && b != '\n')
				line.Append((char)b);
			return b == -1 ? null : line.ToString().TrimEnd('\r');
		}

		/// <summary>
		/// The box: keeps the ISI, the output state and remote/local, answers *IDN? and SYST:ERR?,
		/// queues -113 for any other command; a silent box answers nothing. Returns the lines it got.
		/// </summary>
		private static void Box(Stream input, Stream output, bool silent, List<string> received, Dictionary<string, string> settings)
		{
			Queue<string> errors = new Queue<string>();
			try
			{
				for (string line = ReadLine(input); line != null; line = ReadLine(input))
				{
					lock (received)
						received.Add(line);
					string[] command = line.Split(new[] { ' ' }, 2);
					string reply = null;
					if (silent)
						continue;
					if (line == "*IDN?")
						reply = "Miritro,CLE1000,SN0042,1.2";
					else if (line == "SYST:ERR?")
						reply = errors.Count > 0 ? errors.Dequeue() : "0,\"NO ERROR\"";
					else if (line.EndsWith("?"))
						reply = settings.TryGetValue(line.TrimEnd('?'), out reply) ? reply : "0";
					else if (new[] { "OUTPut:ISI", "OUTP:ISI:STAT" }.Contains(command[0]) && command.Length == 2)
						settings[command[0]] = command[1];
					else if (line == "SYST:REM" || line == "SYST:LOC")
						settings["SYST"] = line;
					else
						errors.Enqueue("-113,\"Undefined header\"");
					if (reply != null)
					{
						byte[] bytes = Encoding.ASCII.GetBytes(reply + "\n");
						output.Write(bytes, 0, bytes.Length);
						output.Flush();
					}
				}
			}
			catch (IOException)
			{
				// cable gone
			}
		}

		/// <summary>
		/// Runs the statements in a C# shell where isi is the driver, online; "PORT" stands for the
		/// device path. Returns what the shell printed; received and settings are the box's.
		/// </summary>
		private string Run(string statements, bool silent, List<string> received, Dictionary<string, string> settings)
		{
			string shim = Path.Combine(m_Dir, "ptyshim.so");
			File.WriteAllText(shim + ".c", Shim);
			using (Process gcc = Start("gcc", "-shared -fPIC -o " + shim + " " + shim + ".c -ldl", null))
			{
				gcc.WaitForExit();
				Assert.True(gcc.ExitCode == 0, gcc.StandardError.ReadToEnd());
			}
			string port = Path.Combine(m_Dir, "ttyInstrument"), device = Path.Combine(m_Dir, "ttyBox");
			// links a killed socat left behind
			File.Delete(port);
			File.Delete(device);
			using (Process socat = Start("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + device, null))
			{
				try
				{
					for (int i = 0; i < 50 && !(File.Exists(port) && File.Exists(device)); i++)
						Thread.Sleep(100);
					string bin = Path.GetDirectoryName(new Uri(typeof(VFMiritroVariableIsi).Assembly.CodeBase).LocalPath);
					string script = Path.Combine(m_Dir, "Isi.csx");
					File.WriteAllText(script, "var isi = new TelbeRen.ValiFrame.Instruments.VFMiritroVariableIsi();\nisi.Offline = false;\n" + statements.Replace("PORT", port));
					string references = string.Join(" ", new[] { "TelbeRen.ValiFrame.Base.dll", "TelbeRen.ValiFrame.Instruments.dll",
						"TelbeRen.ValiFrame.Instruments.SerialPort.dll", "VFMiritroVariableIsi.dll" }.Select(dll => "-r:" + Path.Combine(bin, dll)));
					// one stream each way: Mono writes a read-write FileStream's read buffer back out with the next write
					using (FileStream input = new FileStream(device, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					using (FileStream output = new FileStream(device, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
					using (Process shell = Start("csharp", references + " " + script, shim))
					{
						new Thread(() => Box(input, output, silent, received, settings)) { IsBackground = true }.Start();
						bool exited = shell.WaitForExit(30000);
						if (!exited)
							shell.Kill();
						shell.WaitForExit();
						string printed = shell.StandardOutput.ReadToEnd().Trim();
						Assert.True(exited && shell.ExitCode == 0, printed + shell.StandardError.ReadToEnd());
						return printed;
					}
				}
				finally
				{
					socat.Kill();
				}
			}
		}

		// Job 5
		[Fact]
		public void IsiBox_IdentifiedIsiSetAndReadBack()
		{
			List<string> received = new List<string>();
			Dictionary<string, string> settings = new Dictionary<string, string>();
			string output = Run("isi.Connect(\"PORT\", TimeSpan.FromSeconds(3), true, false);\n"
				+ "Console.WriteLine(isi.Company + \",\" + isi.Model + \",\" + isi.SerialNumber + \",\" + isi.InstrumentRevision);\n"
				+ "isi.SetIsi(1.5e-10);\nisi.SetOutput(true);\n"
				+ "Console.WriteLine(isi.QueryDouble(\"ISI\", \"OUTPut:ISI?\").ToString(System.Globalization.CultureInfo.InvariantCulture) + \" \" + isi.QueryString(\"OUTP:ISI:STAT?\").Trim());\n"
				+ "isi.Disconnect();\nConsole.WriteLine(isi.Connected);\n", false, received, settings);

			Assert.Equal("Miritro,CLE1000,SN0042,1.2\n1.5E-10 ON\nFalse", output);
			Assert.Equal("1.5E-10 ON SYST:LOC", settings["OUTPut:ISI"] + " " + settings["OUTP:ISI:STAT"] + " " + settings["SYST"]);
			// every command is followed by an error query
			Assert.Equal(new[] { "*IDN?", "SYST:ERR?", "SYST:REM", "SYST:ERR?", "OUTPut:ISI 1.5E-10", "SYST:ERR?" }, received.Take(6));
		}

		[Fact]
		public void DeviceErrors_UnknownCommandNotSupportedQueueDrainedSilentBoxTimesOut()
		{
			List<string> received = new List<string>();
			string output = Run("isi.Connect(\"PORT\", TimeSpan.FromSeconds(3), false, false);\n"
				+ "try { isi.SendCommand(\"OUTP:ATT 3\"); } catch (Exception e) { Console.WriteLine(e.GetType().Name + \" \" + e.Message.Contains(\"-113\")); }\n"
				+ "isi.SetIsi(1e-11);\nConsole.WriteLine(isi.QueryString(\"OUTPut:ISI?\").Trim());\n", false, received, new Dictionary<string, string>());
			Assert.Equal("VFInstrumentCommandNotSupportedException True\n1E-11", output);

			received.Clear();
			output = Run("try { isi.Connect(\"PORT\", TimeSpan.FromSeconds(1), true, false); } catch (Exception e) { Console.WriteLine(e.GetType().Name); }\n",
				true, received, new Dictionary<string, string>());
			Assert.Equal("TimeoutException", output);
			Assert.Equal(new[] { "*IDN?" }, received);
		}
	}
}
