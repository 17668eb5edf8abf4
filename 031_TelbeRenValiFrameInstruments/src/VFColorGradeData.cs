/*
 * Holds a color-grade image of a waveform: a start and a step for the time and level axes, plus a
 * 2-D number array. The waveform constructor splits the sample range into 256 level bins. It then
 * adds one column per sample, all zeros except 1.0 in that sample's bin.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;


namespace TelbeRen.ValiFrame.Instruments
{
  public class VFColorGradeData : VFObjectList
  {
    private VFSignal m_expectedSignal = new VFSignal("Expected Signal");
    private VFValue  m_startTime = new VFValue("Start Time", 0, UnitType.Time);
    private VFValue  m_deltaTime = new VFValue("Delta Time", 1, UnitType.Time);
    private VFValue  m_startLevel = new VFValue("Start Level", 0, UnitType.Voltage);
    private VFValue  m_deltaLevel = new VFValue("Delta Level", 1, UnitType.Voltage);
    private VFNumberArray2D m_data = new VFNumberArray2D("Data");

    public VFColorGradeData(string name)
      : base(name)
    {
      Add(m_expectedSignal);
      Add(m_startTime);
      Add(m_deltaTime);
      Add(m_startLevel);
      Add(m_deltaLevel);
      Add(m_data);
    }

    public VFColorGradeData(VFWaveFormData waveForm)
      : base(waveForm.Name)
    {
      Add(m_expectedSignal);
      Add(m_startTime);
      Add(m_deltaTime);
      Add(m_startLevel);
      Add(m_deltaLevel);
      Add(m_data);

      ExpectedSignal = waveForm.ExpectedSignal;
      StartTime = waveForm.StartTime;
      DeltaTime = waveForm.DeltaTime;

      int gradeRange = 256;
      // Any sample replaces these starting values. An empty waveform leaves StartLevel at 1e30,
      // gives a negative DeltaLevel and adds no columns.
      double minValue = 1000000000000000000000000000000.0;
      double maxValue = -1000000000000000000000000000000.0;

      for (int j = 0; j < waveForm.Data.Count; j++)
      {
        if (minValue > waveForm.Data[j])
          minValue = waveForm.Data[j];
        if (maxValue < waveForm.Data[j])
          maxValue = waveForm.Data[j];
      }
      StartLevel.Value = minValue;
      // Divides by 255 so that bin 0 is the minimum and bin 255 is the maximum.
      DeltaLevel.Value = (maxValue - minValue) / (gradeRange - 1);

      ArrayList arrList = new ArrayList();

      for (int i = 0; i < gradeRange; i++)
        arrList.Add((double)0.0);

      for (int j = 0; j < waveForm.Data.Count; j++)
      {
        // The one reused list is cleared for each sample, so each column holds a single 1.0.
        for (int i = 0; i < gradeRange; i++)
          arrList[i] = (double)0.0;

        // For min 0, max 2 and a sample of 1, the index is 0.5*255 + 0.1 = 127.6, truncated to
        // 127. The maximum maps to 255, and a flat waveform uses bin 0 rather than dividing by
        // zero.
        int gradeIndex = maxValue > minValue
          ? (int)((waveForm.Data[j] - minValue) / (maxValue - minValue) * (gradeRange - 1) + 0.1)
          : 0;
        arrList[gradeIndex] = (double)1.0;

        Data.AddColumn(arrList);
      }
    }

    public VFSignal ExpectedSignal
    {
      get
      {
        return m_expectedSignal;
      }
      set
      {
        // Restores the name after copying, so the stored signal keeps the name "Expected Signal"
        // whatever the source is called.
        value.CopyTo(m_expectedSignal);
        m_expectedSignal.Name = "Expected Signal";
      }
    }

    public VFValue StartTime
    {
      get
      {
        return m_startTime;
      }
      set
      {
        m_startTime.Value = value.Value;
      }
    }

    public VFValue DeltaTime
    {
      get
      {
        return m_deltaTime;
      }
      set
      {
        m_deltaTime.Value = value.Value;
      }
    }

    public VFValue StartLevel
    {
      get
      {
        return m_startLevel;
      }
      set
      {
        // The time setters copy only Value, but the level setters copy the unit too.
        m_startLevel.Value = value.Value;
        m_startLevel.Unit = value.Unit;
      }
    }

    public VFValue DeltaLevel
    {
      get
      {
        return m_deltaLevel;
      }
      set
      {
        m_deltaLevel.Value = value.Value;
        m_deltaLevel.Unit = value.Unit;
      }
    }

    public VFNumberArray2D Data
    {
      get
      {
        return m_data;
      }
    }
  }


}
