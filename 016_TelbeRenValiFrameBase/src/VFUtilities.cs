using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.Collections;
using System.IO.IsolatedStorage;
using System.Drawing;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Summary description for VFUtilities.
    /// </summary>
    public static class VFUtilities
    {
        /// <summary>
        /// Extend a string by adding a space in front of each new capital letter
        /// </summary>
        /// <param name="str">String that needs to be extended</param>
        /// <returns>Modified string</returns>
        public static string ExtendString(string str)
        {
            // Create string builder with a string inside
            StringBuilder sb = new StringBuilder(str);

            // Go through all characters in the string
            for (int i = 0; i < sb.Length; i++)
            {
                // Check is character is upper case
                if (Char.IsUpper(sb[i]))
                {
                    // Upper-case letters are lowered as well as spaced, so "FrameRate" becomes
                    // "frame rate".
                    sb[i] = Char.ToLower(sb[i]);
                    // Check if the next character does not already have a space in front of it, else add space in front of the character
                    if ((i > 0) && (sb[i - 1] != ' '))
                    {
                        // No space goes before the first character or after an existing space, so
                        // leading capitals and spaced words stay as they are.
                        sb.Insert(i, " ");
                        // Skip the inserted space so the loop resumes at the letter just lowered,
                        // not at the space.
                        i++; // Increment the number of times in the loop
                    }
                }
            }

            // Return the changed string
            return sb.ToString();
        }


        /// <summary>
        /// Input holds hex digits as ASCII character codes, two per output byte; "4142" gives "AB".
        /// Null or empty input returns false with an empty result.
        /// </summary>
        public static bool ConvertNibbleByteArrayToString(byte[] byteArray, out string resultStr)
        {
            //Result string
            resultStr = "";

            //If bytearray is empty return false
            if ((byteArray == null) || (byteArray.Length == 0))
            {
                // The result stays empty here, so callers must check the return value rather than
                // the string.
                return false;
            }
            else
            {
                //Create a array for storing the new ASCII values
                byte[] asciiArray = new byte[byteArray.Length / 2];

                //Convert nible array to ascii string
                for (int i = 0; i < byteArray.Length; i = i + 2)
                {
                    //Convert each byte pair to an ascii value

                    //Highbyte of nible
                    byte highByte = byte.Parse(((char)byteArray[i]).ToString(), NumberStyles.HexNumber);

                    //Lowbyte of nible
                    byte lowByte = byte.Parse(((char)byteArray[i + 1]).ToString(), NumberStyles.HexNumber);

                    // High digit is worth 16, so 'F','F' gives 15 * 16 + 15 = 255.
                    asciiArray[i / 2] = (byte)(highByte * 16 + lowByte);
                }

                //Convert ascii array to string
                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                // Bytes above 127 cannot be represented by ASCIIEncoding and decode to '?'.
                resultStr = encoding.GetString(asciiArray);

                // True only means the input was non-empty; every digit pair parsed or an exception
                // was thrown.
                return true;
            }
        }



        /// <summary>
        /// Same decoding as ConvertNibbleByteArrayToString, but any byte outside printable ASCII is
        /// replaced by the given character.
        /// </summary>
        public static bool ConvertNibbleByteArrayToReadableString(byte[] byteArray, char substituteForNonReadableCharacters, out string resultStr)
        {
            //Result string
            resultStr = "";

            //If bytearray is empty return false
            if ((byteArray == null) || (byteArray.Length == 0))
            {
                return false;
            }
            else
            {
                //Create a array for storing the new ASCII values
                byte[] asciiArray = new byte[byteArray.Length / 2];

                //Convert nible array to ascii string
                for (int i = 0; i < byteArray.Length; i = i + 2)
                {
                    //Convert each byte pair to an ascii value

                    //Highbyte of nible
                    byte highByte = byte.Parse(((char)byteArray[i]).ToString(), NumberStyles.HexNumber);

                    //Lowbyte of nible
                    byte lowByte = byte.Parse(((char)byteArray[i + 1]).ToString(), NumberStyles.HexNumber);

                    // Each pair is decoded first and then tested, so the substitution sees the
                    // full byte value.
                    asciiArray[i / 2] = (byte)(highByte * 16 + lowByte);

                    // 32 is space and 126 is '~'; tab, newline and bytes from 0x7F upward are all
                    // replaced.
                    if ((asciiArray[i / 2] < 32) || (asciiArray[i / 2] > 126))
                    {
                        // Convert.ToByte throws if the substitute character is above 255.
                        asciiArray[i / 2] = Convert.ToByte(substituteForNonReadableCharacters);
                    }
                }

                //Convert ascii array to string
                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                resultStr = encoding.GetString(asciiArray);

                return true;
            }
        }


        /// <summary>
        /// Reverse of ConvertNibbleByteArrayToString: "AB" becomes "4142", two upper-case hex
        /// digits per character.
        /// </summary>
        public static bool ConvertStringToNibbleString(string inputStr, out string outputStr)
        {
            // A null input string passes the empty check below and throws in GetBytes.
            outputStr = null;

            //If input string is empty, return empty outputstring without error
            if (inputStr == "")
            {
                // Empty input succeeds but leaves the output null, not "", so callers must handle
                // null.
                return true;
            }

            //Convert input string to ascii values in a byte array
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            // ASCIIEncoding turns characters above 127 into '?', which is written out as "3F".
            byte[] asciiBytes = encoding.GetBytes(inputStr);

            //Convert each value in the byte array to a 2 byte nible and insert it in a output string
            StringBuilder output = new StringBuilder();
            foreach (byte b in asciiBytes)
            {
                // X2 pads to two digits so every byte takes exactly two characters, e.g. 10
                // becomes "0A".
                output.Append(String.Format("{0:X2}", b));
            }

            outputStr = output.ToString();
            // This path always succeeds once past the empty check.
            return true;
        }

        /// <summary>
        /// Converts the string representation of the name or numeric value(s) of one or more enumerated
        /// constants to an equivalent enumerated object
        /// </summary>
        /// <typeparam name="TEnum">Type parameter that can only be a enum</typeparam>
        /// <param name="value">String to parse</param>
        /// <returns>Parsed enum value</returns>
        public static TEnum ParseEnum<TEnum>(string value) where TEnum : struct
        {
            // Case-sensitive by default; throws on failure, unlike TryParseEnum.
            return ParseEnum<TEnum>(value, false);
        }

        /// <summary>
        /// Converts the string representation of the name or numeric value(s) of one or more enumerated
        /// constants to an equivalent enumerated object.
        /// </summary>
        /// <typeparam name="TEnum">Type parameter that can only be a enum</typeparam>
        /// <param name="value">String to parse</param>
        /// <param name="ignoreCase">Case Sensitivity; if true, ignore;  otherwise, regard
        /// </param>
        /// <returns>Parsed enum value</returns>
        /// <exception cref="ArgumentException"><typeparamref name="TEnum"/> is not an enumeration type
        /// </exception>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is a null reference</exception>
        /// <exception cref="ArgumentException"><paramref name="value"/> is either an empty string or
        /// only contains white space</exception>
        public static TEnum ParseEnum<TEnum>(string value, bool ignoreCase) where TEnum : struct
        {
            // Type will check if the type parameter is of an enumerated type
            // If its not it will throw an exception
            Type type = typeof(TEnum);
            if (!type.IsEnum)
            {
                // The struct constraint cannot restrict to enums, so this is checked at run time.
                throw new ArgumentException("Type parameter must be an enum", "TEnum");
            }

            // Check if the value parameter is valid
            // If its not it will throw an exception
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim()))
            {
                // Whitespace-only text is rejected here so Enum.Parse is not reached with blank
                // input.
                throw new ArgumentException("Must specify valid information for parsing in the string", "value");
            }

            // Convert the string representation of the name or numeric value into an equivalent
            // enumerated object
            return (TEnum)Enum.Parse(typeof(TEnum), value, ignoreCase);
        }

        /// <summary>
        /// Converts the string representation of the name or numeric value(s) of one or more enumerated constants
        /// to an equivalent enumerated object.
        /// </summary>
        /// <typeparam name="TEnum">Type parameter that can only be an enumeration</typeparam>
        /// <param name="value">String to parse</param>
        /// <param name="result">An enumarted value equal to TEnum</param>
        /// <returns>true if the value parameter was converted successfully; otherwise, false. </returns>
        public static bool TryParseEnum<TEnum>(string value, out TEnum result) where TEnum : struct
        {
            // Case-sensitive by default.
            return TryParseEnum(value, false, out result);
        }

        /// <summary>
        /// Converts the string representation of the name or numeric value(s) of one or more enumerated constants
        /// to an equivalent enumerated object. A parameter specifies whether the operation is case-insensitive.
        /// 
        /// Note: We are using the StringComparison.OrdinalIgnoreCase because it uses ignore casing mechanism that is
        /// same as upperInvariant conversion
        /// 
        /// Reference: MSDN http://msdn.microsoft.com/en-us/library/ms181636.aspx
        /// </summary>
        /// <typeparam name="TEnum">Type parameter that can only be an enumeration</typeparam>
        /// <param name="value">String to parse</param>
        /// <param name="ignoreCase">Case Sensitivity; if true, ignore; otherwise, regard</param>
        /// <param name="result">An enumarted value equal to TEnum</param>
        /// <returns>true if the value parameter was converted successfully; otherwise, false. </returns>
        public static bool TryParseEnum<TEnum>(string value, bool ignoreCase, out TEnum result) where TEnum : struct
        {
            // This runs before the IsEnum check, so a non-enum struct throws here instead of
            // returning false. For an enum with no members, [0] also throws.
            result = (Enum.GetValues(typeof(TEnum)) as TEnum[])[0];
            // Type will check if the type parameter is of an enumerated type
            // If its not it will return false
            Type type = typeof(TEnum);
            // Because of the line above, this branch cannot return false for a non-enum struct.
            if (!type.IsEnum)
            {
                return false;
            }

            //check if the value has a valid value
            // If its not it will return false
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim()))
            {
                // On failure, result keeps the first declared enum value rather than the
                // default(TEnum) value.
                return false;
            }

            // check the names in enum and convert the value if its a match
            foreach (string name in Enum.GetNames(type))
            {
                // Only member names match; numeric strings and comma-separated flag lists always
                // fail here, unlike Enum.Parse.
                if (String.Equals(name, value, (ignoreCase == true) ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                {
                    // Parsing the matched name gives the declared spelling even when the case was
                    // ignored.
                    result = (TEnum)Enum.Parse(typeof(TEnum), name);
                    return true;
                }
            }

            // if the function has not exited yet, its because there has
            // not been any matches. return false which means the
            // conversion has failed
            return false;
        }

        /// <summary>
        /// Two nulls are equal, and one null against a list is not. Elements are compared in order
        /// using the default equality comparer.
        /// </summary>
        public static bool Compare<T>(IList<T> a1, IList<T> a2) 
        {
            if (ReferenceEquals(a1, a2))
                return true;

            if (a1 == null || a2 == null)
                return false;

            // Checking the counts first keeps the loop below from indexing past the shorter list.
            if (a1.Count != a2.Count)
                return false;

            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < a1.Count; i++)
            {
                if (!comparer.Equals(a1[i], a2[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// Images are compared by their PNG-encoded bytes, so equal pixels with different metadata
        /// may compare unequal. Null arguments throw.
        /// </summary>
        public static bool Compare(Bitmap firstImage, Bitmap secondImage)
        {
            MemoryStream ms = new MemoryStream();
            firstImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            String firstBitmap = Convert.ToBase64String(ms.ToArray());
            // The stream is rewound but not truncated, so if the second PNG is shorter its bytes
            // are followed by the tail of the first.
            ms.Position = 0;

            secondImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            String secondBitmap = Convert.ToBase64String(ms.ToArray());
            // A difference in any encoded byte makes the result false.
            if (firstBitmap.Equals(secondBitmap))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
