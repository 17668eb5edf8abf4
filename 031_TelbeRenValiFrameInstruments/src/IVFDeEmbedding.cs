/*
 * De-embedding contract: a transfer function is applied and read back as a string, and S-parameter
 * files are convolved or deconvolved. The bandwidth limit has its own state switch.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFDeEmbedding
  {
    void DeEmbApplyTransferFunction( string transferFunction );
    string DeEmbGetTransferFunction();
    void DeEmbSetBandwidthLimit( double bandwidth );
    void DeEmbSetBandwithLimitState( bool state );
    void DeEmbConvolve( string sParameterFile );
    void DeEmbDeConvolve( string sParameterFile );
    void DeEmbSetDelayState( bool state );
    void DeEmbSetState( VFDeEmbeddingStateE state );
  }
}
