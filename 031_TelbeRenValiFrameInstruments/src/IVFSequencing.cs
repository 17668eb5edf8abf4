/*
 * Declares the calls that load waveform segments by id, write data into part of a segment, repeat
 * a segment, delete one or all, and set the DataSequence that plays them.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Waveform segments and the sequence that plays them.
  /// </summary>
  public interface IVFSequencing
  {
    void SetSegment(int id, int length, int markerPos, int markerLength, float[] data);
    void SetSegmentRepeated(int id, int markerPos, int markerLength, float[] data, int repetitions);
    void SetSubSegment(int id, int offset, int markerPos, int markerLength, float[] data);
    void DeleteAllSegments();
    void DeleteSegment(int id);
    void SetSequence(DataSequence sequence);
  }
}
