using System;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Set as a formatter's surrogate selector, which is asked about the type of every value read:
    /// lets a settings file hold only the given types and refuses a file naming any other type.
    /// </summary>
    public class SettingTypeFilter : ISurrogateSelector
    {
        private readonly Type[] m_Types;

        public SettingTypeFilter(params Type[] types)
        {
            m_Types = types;
        }

        public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
        {
            if (Array.IndexOf(m_Types, type) < 0)
            {
                throw new SerializationException("The file holds the type " + type.FullName + ", which is no part of a setting.");
            }
            selector = null;
            return null;
        }

        public void ChainSelector(ISurrogateSelector selector)
        {
            throw new NotSupportedException();
        }

        public ISurrogateSelector GetNextSelector()
        {
            return null;
        }
    }
}
