/*
 * A contract with one method that takes a whole byte array; it sets no rule for null or empty
 * input.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public interface IVFByteArrayWriter {
		void WriteBytes(byte[] data);
	}
}
