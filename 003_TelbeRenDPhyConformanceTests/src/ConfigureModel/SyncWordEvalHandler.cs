/*
 * Validates an 8-bit hexadecimal sync-word property and bit-reverses it when the LsbFirst setting
 * changes. Initialize stores the handler and handles for SyncWord and LsbFirst. Go checks a
 * changed word with ParseHexByte, and when LsbFirst changed it writes back the byte reversed by
 * SwapHexByte and Reverse. Any exception becomes an error on the returned state, and the word is
 * reset to its last value.
 */
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace TelbeRen.DPhyConformanceTests.ConfigureModel
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class SyncWordEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        private ConfigureModuleAbstractionLayer m_Mal;
        private IDependencyResolver m_Handler;
        private XElement m_XSyncWord;
        private XElement m_XLsbFirst;


        public IExecutionState Initialize(IDependencyResolver containingHandler, System.Xml.Linq.XElement definingElement, System.Xml.Linq.XNamespace xmlNamespace)
        {
            IExecutionState executionState;
            executionState = ExecutionState.Ok();
            if (containingHandler == null)
                throw new ArgumentNullException("containingHandler");
            if (definingElement == null)
                throw new ArgumentNullException("definingElement");
            if ((object)xmlNamespace == null)
                throw new ArgumentNullException("xmlNamespace");
            this.m_Handler = containingHandler;
            this.m_Mal = ((IGroupHandler)this.m_Handler).GetModuleAbstractionLayerData(((IHandlerIdentity)this.m_Handler).Location) as ConfigureModuleAbstractionLayer;
            this.m_XSyncWord = ((IGroupHandler)this.m_Handler).AttachToProperty(((IHandlerIdentity)this.m_Handler).Location, "Global", "SyncWord");
            this.m_XLsbFirst = ((IGroupHandler)this.m_Handler).AttachToProperty(((IHandlerIdentity)this.m_Handler).Location, "Global", "LsbFirst");
            return executionState;
        }

        public IExecutionState Go()
        {
            IExecutionState executionState;
            executionState = ExecutionState.Ok();
            // Both flags are read before any write, so the write-back below cannot change which
            // branches run in this call.
            bool syncWordHasChanged = ((IGroupHandler)this.m_Handler).IsPropertyChanged(this.m_XSyncWord);
            bool lsbFirstHasChanged = ((IGroupHandler)this.m_Handler).IsPropertyChanged(this.m_XLsbFirst);
            string hexSyncWord = ((IGroupHandler)this.m_Handler).GetPropertyValue(this.m_XSyncWord);
            try
            {
                if(syncWordHasChanged)
                {
                    // Only the exceptions matter here; the returned string is discarded. Because
                    // validation runs first, a malformed new word is reverted rather than
                    // reversed.
                    ParseHexByte(hexSyncWord);
                }
                if(lsbFirstHasChanged)
                {
                    // Example: "0x1F" (00011111) becomes "0xF8" (11111000).
                    string inverted = SwapHexByte(hexSyncWord);
                    ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XSyncWord, inverted);
                    ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XSyncWord);
                }
            }
            catch (Exception)
            {
                // Catches everything, including FormatException and OverflowException from
                // byte.Parse, so the user gets one message and the property returns to its
                // previous value.
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("The HS Sync Word is invalid! Expecting a 8 bit hexadecimal (e.g. 0xFF). The value will be reverted to the last valid value!");
                executionState.Append(-233, 58034, stringBuilder.ToString());
                ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XSyncWord, ((IGroupHandler)this.m_Handler).GetPropertyLastValue(this.m_XSyncWord));
            }
            return executionState;
        }

        private string ParseHexByte(string hexByteString)
        {
            string validByte = hexByteString;
            if (string.IsNullOrEmpty(hexByteString))
            {
                throw new Exception("Empty sync word!");
            }
            // Only a lowercase "0x" prefix is stripped; "0X1F" keeps four characters and fails the
            // length check.
            if (hexByteString.StartsWith("0x"))
            {
                hexByteString = hexByteString.Substring(2);
            }
            // Exactly two digits are required, so "0x5" and "0x100" both throw; byte.Parse then
            // rejects non-hex characters such as "G1".
            if (hexByteString.Length != 2)
            {
                throw new Exception("Invalid sync word size!");
            }
            byte syncWordByte = byte.Parse(hexByteString, System.Globalization.NumberStyles.HexNumber);
            return validByte;
        }

        private string SwapHexByte(string hexByteString)
        {
            // Null or empty input yields "0x00" instead of an exception; any other result has a
            // lowercase prefix and two uppercase digits.
            string comp = "";
            if (string.IsNullOrEmpty(hexByteString))
            {
                comp = "0x00";
            }
            else
            {
                if (hexByteString.StartsWith("0x"))
                {
                    hexByteString = hexByteString.Substring(2);
                }
                byte origByte = byte.Parse(hexByteString, System.Globalization.NumberStyles.HexNumber);
                byte compByte = Reverse(origByte);
                comp = "0x" + compByte.ToString("X2");
            }
            return comp;
        }
        /// <summary>
        /// Shifts bt's lowest bit into reversed eight times, moving reversed left each time, so bit
        /// 0 ends up in bit 7. Trace for 0x01: the first pass makes reversed 1 and bt 0, and the
        /// seven remaining shifts carry the bit to 0x80.
        /// </summary>
        private static byte Reverse(byte bt)
        {
            byte reversed = 0;

            for (int i = 0; i < 8; i++)
            {
                reversed <<= 1;
                reversed |= (byte)(bt & 1);
                bt >>= 1;
            }
            return reversed;
        }
    }
}
