/*
 * Creates and copies ISI points against static limits shared by all callers. SetFrequencyLimits
 * and SetInsertionLossLimits must both run before Create or Copy, otherwise CheckLimitsSet throws
 * InvalidOperationException. Later calls to the setters overwrite the limits for everyone.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public class M8000IsiPointFactory
    {
        private static bool m_FrequencyLimitsSet = false;
        private static bool m_LossLimitsSet = false;

        private static double m_MinFrequency;
        private static double m_MaxFrequency;
        private static double m_MinInsertionLoss;
        private static double m_MaxInsertionLoss;

        /// <summary>
        /// Checks run in order: limits set, then frequency, then loss. Each range is inclusive, so
        /// a value equal to a limit is accepted.
        /// </summary>
        public static M8000IsiPoint Create(double frequency, double insertionLoss)
        {
            CheckLimitsSet();
            CheckFrequency(frequency);
            CheckInsertionLoss(insertionLoss);

            return new M8000IsiPoint(frequency, insertionLoss);
        }

        /// <summary>
        /// Only the limits-set check applies here; the point's values are copied as they are, with
        /// no range check.
        /// </summary>
        public static M8000IsiPoint Copy(M8000IsiPoint originalPoint)
        {
            CheckLimitsSet();
            return new M8000IsiPoint(originalPoint.Frequency, originalPoint.InsertionLoss);
        }

        /// <summary>
        /// Frequency limits are in Hz; the error message in CheckFrequency divides them by 1e9 to
        /// show GHz.
        /// </summary>
        internal static void SetFrequencyLimits(double minFreq, double maxFreq)
        {
            m_MinFrequency = minFreq;
            m_MaxFrequency = maxFreq;
            m_FrequencyLimitsSet = true;
        }

        internal static void SetInsertionLossLimits(double minLoss, double maxLoss)
        {
            m_MinInsertionLoss = minLoss;
            m_MaxInsertionLoss = maxLoss;
            m_LossLimitsSet = true;
        }

        static void CheckLimitsSet()
        {
            if (!m_FrequencyLimitsSet || !m_LossLimitsSet)
            {
                throw new InvalidOperationException("The frequency / insertion loss limits have not been set. Please check execution order");
            }
        }

        private static void CheckFrequency(double frequency)
        {
            if (frequency < m_MinFrequency || frequency > m_MaxFrequency)
            {
                throw new System.ArgumentException(string.Format("The frequency must be between {0} and {1} GHz.", m_MinFrequency/1e9, m_MaxFrequency/1e9));
            }
        }

        private static void CheckInsertionLoss(double insertionLoss)
        {
            if (insertionLoss < m_MinInsertionLoss || insertionLoss > m_MaxInsertionLoss)
            {
                throw new System.ArgumentException(string.Format("The insertion loss must be between {0} and {1} dB.", m_MinInsertionLoss, m_MaxInsertionLoss));
            }
        }
    }
}
