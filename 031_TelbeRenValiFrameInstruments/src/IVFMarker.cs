/*
 * Declares get and set pairs for the x and y positions of markers A and B, their mode and their
 * sources, plus queries for the time and value deltas between the two markers.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFMarker
    {
        double GetMarkerAx();
        void SetMarkerAx(double markerAx);
        double GetMarkerBx();
        void SetMarkerBx(double markerBx);
        void SetMarkerMode(MarkerModeE markerMode);
        /// <summary>
        /// Unlike the coordinate getters, the mode and source getters hand back their value through
        /// an out parameter and return a bool beside it.
        /// </summary>
        bool GetMarkerMode(out MarkerModeE mode);
        void SetMarkerASource(MarkerSourceE markerSource);
        bool GetMarkerASource(out MarkerSourceE source);
        void SetMarkerBSource(MarkerSourceE markerSource);
        bool GetMarkerBSource(out MarkerSourceE source);
        double GetTimeDelta();
        double GetValueDelta();
        void SetMarkerAy(double markerAy);
        double GetMarkerAy();
        void SetMarkerBy(double markerBy);
        double GetMarkerBy();
    }
}
