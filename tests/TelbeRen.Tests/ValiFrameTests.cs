using System;
using System.Collections.Generic;
using System.IO;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.Sequence;
using Xunit;
using ValiFrameCore = TelbeRen.ValiFrame.UserInterface.ValiFrame;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 038 without a station: the error paths of the start, and configuration files.
	/// </summary>
	public class ValiFrameTests
	{
		[Fact]
		public void InitWithMissingSettingsFileAndWrongStationDllLogsAndCheckInitSaysSo()
		{
			ValiFrameCore valiFrame = ValiFrameCore.Instance;
			List<string> messages = new List<string>();
			EventHandler<VFLogEntryEventArgs> collect = (s, e) => { lock (messages) messages.Add(e.LogEntry.Text); };
			VFLog2.Instance.NewLogEntryInsert += collect;
			try
			{
				valiFrame.XmlSettingFilePath = Path.Combine(Path.GetTempPath(), "NoSuchSettings.xml");
				valiFrame.ExplicitStationDll = "NoSuchStation.dll";
				valiFrame.Init();
			}
			finally
			{
				VFLog2.Instance.NewLogEntryInsert -= collect;
				valiFrame.XmlSettingFilePath = "";
			}

			// The missing settings file is only reported; Init goes on to the station, which fails.
			Assert.Contains(messages, m => m.Contains("NoSuchSettings.xml"));
			Assert.Contains(messages, m => m.Contains("NoSuchStation.dll"));
			Exception error = Assert.Throws<Exception>(() => valiFrame.CheckInit());
			Assert.Equal("Station not accessible", error.Message);
		}

		[Fact]
		public void SavedConfigurationLoadsBackIntoAnotherProduct()
		{
			SerialBusProduct saved = NewProduct();
			saved.ProductInfo.SerialNumber = "SN 42";
			saved.ProductInfo.Comment = "checked";
			saved.ProductInfo.ExpertMode = true;
			saved.ComplianceMode = false;
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vfc");
			try
			{
				ValiFrameCore.Instance.SaveConfiguration(file, saved);
				SerialBusProduct loaded = NewProduct();
				ValiFrameCore.Instance.LoadConfigurationOrProjectFile(file, loaded);

				Assert.Equal("SN 42", loaded.ProductInfo.SerialNumber);
				Assert.Equal("checked", loaded.ProductInfo.Comment);
				Assert.True(loaded.ProductInfo.ExpertMode);
				Assert.Equal(saved.ProductInfo.CreationDate, loaded.ProductInfo.CreationDate);
				Assert.False(loaded.ComplianceMode);
			}
			finally
			{
				File.Delete(file);
			}
		}

		private static SerialBusProduct NewProduct()
		{
			SerialBusProduct product = new SerialBusProduct("Product");
			product.CompileProductInfo();
			product.ProcedureSets.Add(new VFProcedureSubset("Procedures"));
			return product;
		}
	}
}
