using System;

using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily
{
  /// <summary>
  /// Family that chooses which product assembly to load from the name of the current station.
  /// </summary>
  class SerialBusFamily : VFFamily
  {
    public SerialBusFamily()
      : base("Serial Bus Family")
		{
      RegistryParentKey = "Families";
    }

    public override bool OnCreate()
    {
      if(!base.OnCreate())
      {
        return false;
      }
      //The product DDL to load is determined by simple naming rules

      //Check if station is 'PCI Express 3 Station'
      if (Station.Name == "PCI Express 3 Station")
      {
        LoadProduct("PciExpress3Product.dll"); 
      }
      else if (Station.Name == "Cable Test Station")
      {
        // These stations name their own product assembly instead of following the naming rule.
        LoadProduct(Station.ProductDll);
      }
      else if (Station.Name == "HDMI Station")
      {
        LoadProduct(Station.ProductDll);
      }
      else
      {
        //Take the first word of the station name as the 'short name'

        string[] stringList = Station.Name.Split(' ');
        // A single-word station name loads nothing, yet OnCreate still returns true. Example: "USB
        // 3 Station" gives "USBProduct.dll".
        if (stringList.Length >= 2)
        {
          string shortProductName = stringList[0];
          // The name was split on spaces, so this line never finds a space. Only the hyphen
          // removal below changes the short name.
          shortProductName = shortProductName.Replace(" ", "");
          shortProductName = shortProductName.Replace("-", "");

          //Add 'Product.dll'
          shortProductName = shortProductName + "Product.dll";

          if (m_PlugInMode)
          {
            // In plug-in mode the prefix is added after the suffix, giving "PlugInUSBProduct.dll"
            // for the example above.
            shortProductName = "PlugIn" + shortProductName;
          }
          LoadProduct(shortProductName);
        }
      }

      return true;
    }

    /// <summary>
    /// Overridable initialize method that is called prior to running
    /// the sequence.
    /// </summary>
    protected override bool Init()
    {
      if(!base.Init())
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Overridable method that is called when this product family has finished
    /// running.
    /// Returns false if unsuccessfull, true if successfull.
    /// </summary>
    protected override bool CleanUp(bool sequenceComplete)
    {
      if(!base.CleanUp(sequenceComplete))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Gets the product sequence version, such as "1.0.0.0".
    /// </summary>
    public override VFVersion GetVersion()
    {
      return new VFVersion(1, 1, GetBuildDateTime(), "");
    }
  }
}
