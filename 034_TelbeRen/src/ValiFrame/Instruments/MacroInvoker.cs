/*
 * Calls methods on a target object by macro name, binding textual script arguments to typed
 * parameters through reflection, and renders those macros as an HTML table. InvokeMacro reuses the
 * binding cached in the MacroDescription's InvocationInfo unless that binding is invalid, belongs
 * to another target, or was made under a different gate list. Otherwise it scans the target's
 * methods for a matching MacroAttribute and return type and filters them by the gate attributes.
 * GetArgument and TryParseArgument then turn the script arguments into call values, and the first
 * method whose arguments fit is cached and invoked. The gate list, set through AddGateAttribute,
 * is the state shared by selection and cache invalidation.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using System.Text.RegularExpressions;
    using System.Linq;
	
	public class MacroInvoker
	{
	    /// <summary>
	    /// Object whose instance methods are searched and invoked; cached bindings are checked
	    /// against it with Equals, so one MacroDescription rebinds when used with another invoker's
	    /// target.
	    /// </summary>
	    private object m_TargetObject;
        /// <summary>
        /// Each entry requires a candidate method to carry (RequiredState true) or lack (false) an
        /// attribute of AttributeType. An empty list filters nothing.
        /// </summary>
        private List<MacroGateAttributeDefinition> m_GateAttributes;
	
	    public MacroInvoker(object targetObject)
		{
            m_TargetObject = targetObject;
            m_GateAttributes = new List<MacroGateAttributeDefinition>();
		}
		/// <summary>
		/// Appends without checking for duplicates. Because the list length changes, any binding
		/// cached under the old list is rebound on its next invocation.
		/// </summary>
		public void AddGateAttribute(Type gateAttributeType, bool requiredState)
		{
            MacroGateAttributeDefinition gateAttributeDefinition = new MacroGateAttributeDefinition();
            gateAttributeDefinition.AttributeType = gateAttributeType;
            gateAttributeDefinition.RequiredState = requiredState;
            m_GateAttributes.Add(gateAttributeDefinition);
		}
		/// <summary>
		/// With no gates left, any method whose name and return type match qualifies. Bindings
		/// cached while gates were set no longer match the count and are rebound.
		/// </summary>
		public void DisableGateAttributes()
		{
            m_GateAttributes.Clear();
		}
		/// <summary>
		/// Passing typeof(ResultType) means only methods returning exactly that type can bind, so
		/// the cast succeeds whenever a method was invoked; on failure the caller gets
		/// default(ResultType).
		/// </summary>
		public bool InvokeMacro<ResultType>(MacroDescription macro, out ResultType result)
		{
		    object resultObject;
		    if (InvokeMacro(macro, typeof(ResultType), out resultObject))
		    {
		        result = (ResultType) resultObject;
		        return true;
		    }
		    else
		    {
		        result = default(ResultType);
		        return false;
		    }
		}
		/// <summary>
		/// Only methods declared void can bind here, and any result is discarded.
		/// </summary>
		public bool InvokeMacro(MacroDescription macro)
		{
		    object result;
		    return InvokeMacro(macro, typeof(void), out result);
		}
		/// <summary>
		/// Returns true after invoking a method and false when nothing bound, for example an
		/// unknown name or gates that reject every candidate. It throws PlaintextScriptException
		/// when some method passed name and gates but no candidate's parameters accepted the
		/// arguments.
		/// </summary>
		private bool InvokeMacro(MacroDescription macro, Type resultType, out object result)
		{
		    // Gate consistency is checked only for a valid cache. A cached list of [A:true]
		    // against a current [A:true] keeps the binding, while a current [A:true, B:false]
		    // differs in count and forces a rebind.
		    if (macro.InvocationInfo.Valid)
		    {
		        // Check, if invalidation of buffer is necessary because gate attributes have changed
		        bool invalidationRequired = (macro.InvocationInfo.GateAttributeDefinitions.Count() != this.m_GateAttributes.Count);
		        foreach (MacroGateAttributeDefinition newGate in this.m_GateAttributes)
		        {
		            // Compares each current gate with every cached gate, so a list of two or more
		            // different gates always forces a rebind. A change in the number of gates
		            // also does.
		            foreach (MacroGateAttributeDefinition bufferGate in macro.InvocationInfo.GateAttributeDefinitions)
		            {
		                if (newGate.AttributeType != bufferGate.AttributeType || newGate.RequiredState != bufferGate.RequiredState)
		                {
		                    invalidationRequired = true;
		                    break;
                        }
		            }
		            if (invalidationRequired)
		            {
		                break;
		            }
		        }
		        if (invalidationRequired)
		        {
		            // Once invalidated, the binding becomes valid again only if the search below
		            // finds a fitting method; otherwise the call returns false.
		            macro.InvocationInfo.Valid = false;
		        }
		    }
		    
            // Try to locate a fitting macro method
			if (!macro.InvocationInfo.Valid || !macro.InvocationInfo.Object.Equals(m_TargetObject))
			{
			    // These flags return public and non-public instance methods of the target's type
			    // and public ones it inherits; private methods declared in base classes are not
			    // returned.
			    MethodInfo[] methods = m_TargetObject.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			    
			    // Analyze methods for macro candidates
			    bool nameApplies = false;
			    bool gateApplies = false;
			    bool paramsFit = false;
			    foreach (MethodInfo method in methods)
			    {
			        // Check, if method name applies
			        object[] attributes = method.GetCustomAttributes(typeof(MacroAttribute), false);
			        if (attributes.Length > 0)
			        {
			            // Only the first MacroAttribute is read, and attributes are not looked up
			            // through inheritance.
			            string macroName = ((MacroAttribute)attributes[0]).MacroName;
			            if (macroName == null)
			            {
			                macroName = method.Name;
                        }
                        // Name and exact return type must both match. Overloads sharing a name are
                        // separated by the gates and by argument fit, and the first fitting one in
                        // GetMethods order wins through the break below.
                        if (macroName == macro.MacroName && method.ReturnType == resultType)
                        {       // Method name applies
                            nameApplies = true;
			                // Check, if method gate attributes apply
			                bool methodGateApplies = true;
			                foreach (MacroGateAttributeDefinition gate in m_GateAttributes)
			                {
			                    // Number of attributes of the gate type on the method; for
			                    // example, a gate (Foo, false) rejects any method carrying a Foo
			                    // attribute.
			                    int count = method.GetCustomAttributes(gate.AttributeType, false).Length;
                                if (gate.RequiredState == true)
                                {
                                    if (count == 0)
                                    {
                                        methodGateApplies = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (count > 0)
                                    {
                                        methodGateApplies = false;
                                        break;
                                    }
                                }
			                }
			                
			                if (methodGateApplies)
			                {       // Gate attributes apply
			                    gateApplies = true;
			                    // Check, if method arguments fit
			                    List<MacroArgumentDescription> arguments = new List<MacroArgumentDescription>();
			                    // Works on a copy because GetArgument removes every entry it
			                    // consumes; macro.Arguments stays intact for the next overload and
			                    // for later calls.
			                    arguments.AddRange(macro.Arguments);
			                    List<object> callArguments = new List<object>();
			                    ParameterInfo[] parameterList = method.GetParameters();
			                    bool argumentFits = true;
			                    
			                    foreach (ParameterInfo parameter in parameterList)
			                    {
				                    if (!GetArgument(parameter, arguments, callArguments))
				                    {
				                        argumentFits = false;
				                        break;
				                    }
			                    }
			                    
			                    // Entries left over mean the script passed values no parameter
			                    // took; for example, three values for a two-parameter method
			                    // reject that method.
			                    if (arguments.Count > 0) 
			                    {       // More arguments that necessary
			                        argumentFits = false;
			                    }
 			                    if (argumentFits)
 			                    {       // Argument is valid
 			                        paramsFit = true;
		                            // Snapshot of the current gates, compared against
		                            // m_GateAttributes on later calls to decide whether the
		                            // binding is still usable.
		                            macro.InvocationInfo.GateAttributeDefinitions = new List<MacroGateAttributeDefinition>();
		                            foreach (MacroGateAttributeDefinition gate in m_GateAttributes)
		                            {
                                        MacroGateAttributeDefinition gateClone = new MacroGateAttributeDefinition();
                                        gateClone.AttributeType = gate.AttributeType;
                                        gateClone.RequiredState = gate.RequiredState;
                                        macro.InvocationInfo.GateAttributeDefinitions.Add(gateClone);
		                            }
		                            macro.InvocationInfo.Method = method;
 			                        // The parsed values are stored once and passed again on every
 			                        // later call while the binding stays valid, so each call
 			                        // receives the same argument objects.
 			                        macro.InvocationInfo.Arguments = callArguments.ToArray();
 			                        macro.InvocationInfo.Object = m_TargetObject;
 			                        macro.InvocationInfo.Valid = true;
 			                        break;
 			                    }
			                }
                        }
			        }
			    }
			    if (nameApplies)
			    {
			        // No exception is thrown when the name matched but gates rejected every
			        // candidate; the call then just returns false.
			        if (gateApplies && !paramsFit)
			        {       // Method name recognized
			            throw new PlaintextScriptException("Script Processor", "Macro " + macro.MacroName + "() invoked with invalid arguments");
			        }
                }
			}
			
	        // After a successful search Object was just set to m_TargetObject, so this also holds
	        // for freshly made bindings.
	        if (macro.InvocationInfo.Valid && macro.InvocationInfo.Object.Equals(m_TargetObject))
	        {
	            try
	            {
	                // Void methods yield null here.
	                result = macro.InvocationInfo.Method.Invoke(m_TargetObject, macro.InvocationInfo.Arguments);
	                return true;
	            }
	            catch (TargetInvocationException ex)
	            {
                    // Rethrows the macro's own exception, so callers see it instead of the
                    // reflection wrapper.
                    throw ex.InnerException;
	            }
	        }
	        else
	        {
                // typeof(void) counts as a value type but cannot be instantiated, so it is
                // excluded; other value types get their default, for example 0 for int.
                if (resultType.IsValueType && resultType != typeof(void))
                {
                    result = Activator.CreateInstance(resultType);
                }
                else
                {
                    result = null;
                }
	            return false;
	        }
		}
		
		/// <summary>
		/// Binds one parameter from the shared pending list, removes the entries it consumes and
		/// appends the value to callArguments. It tries, in order, gathering array values, a bool
		/// flag token, a named entry, the first unnamed entry, a bool default of false and the
		/// declared default. It returns false when none of these applies.
		/// </summary>
		private bool GetArgument(
		        ParameterInfo macroParameter, 
		        List<MacroArgumentDescription> providedArguments,
		        List<object> callArguments)
		{
		    // Check for plugin legacy parameters (R/S)
		    if (macroParameter.IsRetval || macroParameter.IsIn || macroParameter.IsOut || macroParameter.IsLcid)
		    {
		        return false;
		    }
		    
		    // Gathers consecutive unnamed values from the first unnamed one on. Named entries
		    // before it are skipped, and a named entry after it ends the scan. For int[] with
		    // [x=1, 2, 3, y=4], the values 2 and 3 are taken and x=1 and y=4 stay.
		    if (macroParameter.ParameterType.IsArray)
		    {
		        List<object> argumentArray = new List<object>();
		        bool foundNamedDeclaration = false;
		        for (int A = 0; A < providedArguments.Count; A++)
		        {
		            if (string.IsNullOrEmpty(providedArguments[A].ArgumentName))
		            {
		                foundNamedDeclaration = true;
		                object arrayArgument;
		                // A value that parses as the whole array type is spread into its elements;
		                // otherwise it is parsed as one value of the element type and added.
		                if (TryParseArgument(macroParameter, providedArguments[A].ArgumentValue, out arrayArgument))
		                {       // Wrapped array declaration
		                    providedArguments.RemoveAt(A);
		                    // Steps back after the removal, so the entry that moved into this
		                    // index is examined next.
		                    A--;
		                    Array arrayArguments = (Array) arrayArgument;
		                    foreach (object arrayEntry in arrayArguments)
		                    {   // Add entries of wrapped array
		                        argumentArray.Add(arrayEntry);
		                    }
		                }
		                else if (TryParseArgument(new ElementParameterInfo(macroParameter), providedArguments[A].ArgumentValue, out arrayArgument))
		                {       // Array element
		                    providedArguments.RemoveAt(A);
		                    A--;
		                    argumentArray.Add(arrayArgument);
		                }
		                else
		                {       // Stop scanning, if this is not a value for the array
		                    // The non-matching value stays in the list for later parameters or is
		                    // counted as a leftover.
		                    break;
		                }
		            }
		            else if (foundNamedDeclaration)
		            {           // Stop scanning array, if named value was found
		                break;
		            }
		        }
		        // If nothing was gathered, control falls to the default-value handling at the end,
		        // so an array parameter without a default fails.
		        if (argumentArray.Count > 0)
		        {
		            Array array = Array.CreateInstance(macroParameter.ParameterType.GetElementType(), argumentArray.Count);
		            for (int A = 0; A < argumentArray.Count; A++)
		            {
		                array.SetValue(argumentArray[A], A);
		            }
		            callArguments.Add(array);
		            return true;
		        }
		    }
		    else
		    {
		        if (macroParameter.ParameterType == typeof(bool))
		        {           // Check, if bool parameter declared as unnamed token
		            // An unnamed token equal to the parameter name sets the flag to the opposite
		            // of its declared default. With bool verbose = false, the token verbose gives
		            // true; with bool keep = true, the token keep gives false; with no default it
		            // gives true.
		            for (int A = 0; A < providedArguments.Count; A++)
		            {
		                if (string.IsNullOrEmpty(providedArguments[A].ArgumentName) && (providedArguments[A].ArgumentValue == macroParameter.Name))
		                {
		                    bool inverted = false;
		                    if (macroParameter.DefaultValue.GetType() == typeof(bool))
		                    {
		                        inverted = (bool) macroParameter.DefaultValue;
		                    }
		                    providedArguments.RemoveAt(A);
		                    callArguments.Add(!inverted);
		                    return true;
		                }
		            }
		        }

		        // Non-array check for named parameter expression
		        for (int A = 0; A < providedArguments.Count; A++)
		        {
		            // Entries carrying this parameter's name that fail to parse are skipped, so a
		            // later entry with the same name can still match. If none parses, the
		            // positional search below runs.
		            if (providedArguments[A].ArgumentName == macroParameter.Name)
		            {
		                object correctArgument;
		                if (TryParseArgument(macroParameter, providedArguments[A].ArgumentValue, out correctArgument))
		                {
		                    providedArguments.RemoveAt(A);
		                    callArguments.Add(correctArgument);
		                    return true;
		                }
		            }
		        }

		        // Non-array check for unnamed parameter expression
	            for (int A = 0; A < providedArguments.Count; A++)
	            {
	                if (string.IsNullOrEmpty(providedArguments[A].ArgumentName))
	                {
		                object correctArgument;
		                if (!TryParseArgument(macroParameter, providedArguments[A].ArgumentValue, out correctArgument))
		                {       
		                    break;
		                }
		                providedArguments.RemoveAt(A);
		                callArguments.Add(correctArgument);
		                return true;
	                }
	            }

		        // Argument expression could not be found, check, if declared as bool
		        if (macroParameter.ParameterType == typeof(bool))
		        {
	                bool defaultValue = false;
	                if (macroParameter.DefaultValue.GetType() == typeof(bool))
	                {
	                    defaultValue = (bool) macroParameter.DefaultValue;
	                }
	                callArguments.Add(defaultValue);
	                return true;
	            }
	            
            }
            
            // Last resort: Is there a parameter default value?
            if (macroParameter.DefaultValue == null)
            {
                callArguments.Add(null);
                return true;
            }
            else if (macroParameter.DefaultValue.GetType() != typeof(DBNull))
            {
                callArguments.Add(macroParameter.DefaultValue);
                return true;
            }
            
		    return false;
		}
		
		/// <summary>
		/// Converts one literal for the declared type, with the literal's syntax choosing the form:
		/// integers in decimal, 0x, $ or 0b notation, single-quoted text, double-quoted file names,
		/// floats with optional units, enum member names and patterns. Most non-matching literals
		/// return false; integers that match but do not fit throw instead.
		/// </summary>
		private bool TryParseArgument(ParameterInfo macroParameter, string argument, out object parsedArgument)
		{
		    Type parameterType = macroParameter.ParameterType;
		    
		    // Try parsing the integer value
		    if ((parameterType == typeof(byte)) || (parameterType == typeof(byte?)) || 
		        (parameterType == typeof(sbyte)) || (parameterType == typeof(sbyte?)) || 
		        (parameterType == typeof(short)) || (parameterType == typeof(short?)) || 
		        (parameterType == typeof(ushort)) || (parameterType == typeof(ushort?)) || 
		        (parameterType == typeof(int)) || (parameterType == typeof(int?)) || 
		        (parameterType == typeof(uint)) || (parameterType == typeof(uint?)) || 
		        (parameterType == typeof(long)) || (parameterType == typeof(long?)) || 
		        (parameterType == typeof(ulong)) || (parameterType == typeof(ulong?)))
		    {
		        long integerValue = 0;
		        bool parseSuccessful = false;
		        try
		        {
                    // The patterns are case-sensitive: the hex prefix must be lowercase 0x and the
                    // digits uppercase, so "0x1F" matches and "0x1f" matches none of them and
                    // returns false.
                    if (Regex.IsMatch(argument, "^(\\+|-)?[0-9]+$", RegexOptions.Singleline))
                    {   // Decimal integers
                        // Every form is parsed as long and then narrowed to the parameter type, so
                        // a value must fit in long first. Then "300" for a byte fails in
                        // ChangeType and reaches the catch below.
                        integerValue = long.Parse(argument, NumberStyles.Integer, SequenceParser.ParserCulture);
                        parseSuccessful = true;
                    }
                    else if (Regex.IsMatch(argument, "^0x[0-9A-F]+$", RegexOptions.Singleline))
                    {   // Hex integers
                        integerValue = long.Parse(argument.Substring(2), NumberStyles.HexNumber, SequenceParser.ParserCulture);
                        parseSuccessful = true;
                    }
                    else if (Regex.IsMatch(argument, "^\\$[0-9A-F]+$", RegexOptions.Singleline))
                    {   // IIR style hex integers
                        integerValue = long.Parse(argument.Substring(1), NumberStyles.HexNumber, SequenceParser.ParserCulture);
                        parseSuccessful = true;
                    }
                    else if (Regex.IsMatch(argument, "^0b[01]+$", RegexOptions.Singleline))
                    {   // Binary integers
                        integerValue = Convert.ToInt64(argument.Substring(2), 2);
                        parseSuccessful = true;
                    }
                    
        		    if (parseSuccessful)
        		    {
                        // Parsing successful ==> Convert to parameter type
        		        parsedArgument = Convert.ChangeType(integerValue, GetInnerTypeIfNullable(parameterType));
    		            return true;
    		        }
		        }
		        catch
		        {
		            throw new PlaintextScriptException("Script Processor", "Integer value '" + ExceptionTranslator.ShortenString(argument, 12, 0) + "' out of range");
                }
		    }
		    else if (parameterType == typeof(string))
		    {       // Text
		        if (argument.StartsWith("'") && (argument.EndsWith("'")))
		        {
		            // Trim strips every leading and trailing quote, so "'abc'" gives "abc" and
		            // "''x''" gives "x".
		            parsedArgument = argument.Trim(new char[] {'\''});
		            return true;
		        }
		    }
		    else if ((parameterType == typeof(bool)) || (parameterType == typeof(bool?)))
		    {       // Boolean value
		        // Only the lowercase words are accepted.
		        if (argument == "true")
		        {
		            parsedArgument = true;
		            return true;
		        }
		        else if (argument == "false")
		        {
		            parsedArgument = false;
		            return true;
		        }
		    }
		    else if (parameterType == typeof(FileReferenceDescription))
		    {       // File reference
		        if (argument.StartsWith("\"") && (argument.EndsWith("\"")))
		        {
                    string fileName = argument.Trim(new char[]{'"'});
                    parsedArgument = new FileReferenceDescription(fileName);
		            return true;
		        }
		    }
		    else if ((parameterType == typeof(double)) || (parameterType == typeof(double?)))
		    {       // double values
		        try
		        {
                    string unscaledLiteral = argument;
		            string unitString = GetAllowedUnitString(macroParameter);
		            // StripUnitOff returns a scale factor and leaves the number text in
		            // unscaledLiteral. The unit text comes from the parameter's UnitTypeAttribute
		            // and is null without one, and any exception from either parse rejects the
		            // literal.
		            double unitFactor = (double) SequenceParser.StripUnitOff(ref unscaledLiteral, unitString);
		            double literalValue = (double) SequenceParser.ParseDecimal(unscaledLiteral);
		            parsedArgument = literalValue * unitFactor;
		            return true;
		        }
		        catch
		        {           // Don't accept
		        }
		    }
		    else if ((parameterType == typeof(decimal)) || (parameterType == typeof(decimal?)))
		    {       // decimal values
		        try
		        {
		            string unscaledLiteral = argument;
		            string unitString = GetAllowedUnitString(macroParameter);
		            decimal unitFactor = SequenceParser.StripUnitOff(ref unscaledLiteral, unitString);
		            decimal literalValue = SequenceParser.ParseDecimal(unscaledLiteral);
		            parsedArgument = literalValue * unitFactor;
		            return true;
		        }
		        catch
		        {           // Don't accept
		        }
		    }
		    else if ((parameterType == typeof(RawdataDescription)) || (parameterType == typeof(RawdataDescription[])))
		    {       // Rawdata pattern
		        // Outer single quotes are stripped before pattern parsing. The single-value form
		        // accepts only a literal that yields exactly one block of the required kind.
		        string patternLiteral = argument.Trim(new char[] {'\''});
		        try
		        {
    		        List<PatternBlockDescription> patternBlocks = SequenceParser.ParsePatternArgument(patternLiteral);
    		        if (parameterType.IsArray)
    		        {       // Convert to array
    		            for (int A = 0; A < patternBlocks.Count; A++)
    		            {
    		                if (!(patternBlocks[A] is RawdataDescription))
    		                {
    		                    break;
    		                }
    		            }
                        // The whole parsed list is returned as a PatternBlockDescription array.
                        parsedArgument = patternBlocks.ToArray();
                        return true;
    		        }
    		        else if ((patternBlocks.Count == 1) && (patternBlocks[0] is RawdataDescription))
    		        {   // Single element or invalid
                        parsedArgument = patternBlocks[0];
                        return true;
    		        }
		        }
		        catch
		        {           // Don't accept
		        }
		    }
		    else if ((parameterType == typeof(SymbolDescription)) || (parameterType == typeof(SymbolDescription[])))
		    {       // Symbol pattern
		        string patternLiteral = argument.Trim(new char[] {'\''});
		        try
		        {
    		        List<PatternBlockDescription> patternBlocks = SequenceParser.ParsePatternArgument(patternLiteral);
    		        if (parameterType.IsArray)
    		        {       // Convert to array
    		            for (int A = 0; A < patternBlocks.Count; A++)
    		            {
    		                if (!(patternBlocks[A] is SymbolDescription))
    		                {
    		                    break;
    		                }
    		            }
                        parsedArgument = patternBlocks.ToArray();
                        return true;
    		        }
    		        else if ((patternBlocks.Count == 1) && (patternBlocks[0] is SymbolDescription))
    		        {   // Single element or invalid
                        parsedArgument = patternBlocks[0];
                        return true;
    		        }
		        }
		        catch
		        {           // Don't accept
		        }
		    }
		    else if ((parameterType == typeof(PatternBlockDescription)) || (parameterType == typeof(PatternBlockDescription[])))
		    {       // Rawdata, symbol or file pattern
		        string patternLiteral = argument.Trim(new char[] {'\''});
		        try
		        {
    		        List<PatternBlockDescription> patternBlocks = SequenceParser.ParsePatternArgument(patternLiteral);
    		        // File references are expanded only for this general pattern type, before the
    		        // single-element count is checked.
    		        SequenceParser.ExpandPatternFiles(patternBlocks);
    		        if (parameterType.IsArray)
    		        {       // Convert to array
                        parsedArgument = patternBlocks.ToArray();
                        return true;
    		        }
    		        else if (patternBlocks.Count == 1)
    		        {   // Single element or invalid
                        parsedArgument = patternBlocks[0];
                        return true;
    		        }
		        }
		        catch
		        {           // Don't accept
		        }
		    }
		    else if ((parameterType.BaseType == typeof(Enum)))
		    {       // Enumeration
                // The string form of IsDefined matches member names only and is case-sensitive, so
                // numeric text is rejected. Nullable enums do not reach this branch because their
                // base type is not Enum.
                if (Enum.IsDefined(parameterType, argument))
                {
                    parsedArgument = Enum.Parse(parameterType, argument);
                    return true;
                }
		    }
		    else if (parameterType == typeof(IntegerOrOptionArgument))
		    {       // Using IntegerOrOptionArgument type for parameters that may either be an integer or an option.
		            // This makes for a smoother transition from enumerations to integers and vice versa.
		        if (Regex.IsMatch(argument, "^[_a-zA-Z][_a-zA-Z0-9]*$"))
		        {   // Option argument
		            parsedArgument = new IntegerOrOptionArgument(0, argument);
		            return true;
		        }
		        else
		        {
		            int literalValue;
		            if (Int32.TryParse(argument, NumberStyles.Integer, SequenceParser.ParserCulture, out literalValue))
		            {   // Integer argument
		                parsedArgument = new IntegerOrOptionArgument(literalValue, null);
		                return true;
		            }
		        }
		    }

		    parsedArgument = null;
		    return false;
		}
		
		/// <summary>
		/// Unwraps Nullable&lt;T&gt; to T, for example int? to int; other types are returned
		/// unchanged.
		/// </summary>
		private Type GetInnerTypeIfNullable(Type type)
		{
		    Type innerType = type;
		    if (innerType.IsGenericType && (innerType.GetGenericTypeDefinition() == typeof(Nullable<>)))
		    {
		        innerType = innerType.GetGenericArguments()[0];
		    }
		    return innerType;
		}
		
		/// <summary>
		/// ParameterInfo view used for array elements: ParameterType is the element type, while
		/// attributes are read from the array parameter. An element of a double[] parameter
		/// therefore still picks up its UnitTypeAttribute.
		/// </summary>
		private class ElementParameterInfo : ParameterInfo
		{
		    private ParameterInfo m_ArrayParameter;
		    
		    public ElementParameterInfo(ParameterInfo arrayParameter)
		    {
		        m_ArrayParameter = arrayParameter;
		        // ClassImpl is the protected field behind ParameterInfo's type, here set to the
		        // array's element type.
		        ClassImpl = arrayParameter.ParameterType.GetElementType();
		    }
		    
		    public override Type ParameterType
		    {
		        get { return ClassImpl; }
		    }
		    
		    public override object[] GetCustomAttributes(Type attributeType, bool inherit)
		    {
		        return m_ArrayParameter.GetCustomAttributes(attributeType, inherit);
		    }
		}
		
		/// <summary>
		/// Maps the first recognized UnitTypeAttribute on the parameter to the unit text passed to
		/// StripUnitOff, and returns null when there is none.
		/// </summary>
		private string GetAllowedUnitString(ParameterInfo macroParameter)
		{
		    object[] attributes = macroParameter.GetCustomAttributes(typeof(UnitTypeAttribute), false);
		    foreach (object attribute in attributes)
		    {
		        if (attribute is UnitTypeAttribute)
		        {
		            switch (((UnitTypeAttribute) attribute).UnitType)
		            {
		                case MacroUnitTypeE.duration:   return "s";
		                case MacroUnitTypeE.frequency:  return "Hz";
		                case MacroUnitTypeE.datarate:   return "bps";
		                case MacroUnitTypeE.UI:         return "UI";
                    case MacroUnitTypeE.SI:         return "SI";
		            }
		        }
		    }
		    return null;
		}
		
		/// <summary>
		/// Appends one HTML row for each target method that has a MacroAttribute and no
		/// NoDocAttribute. The head and foot flags are separate, so several calls can write rows
		/// into one shared table.
		/// </summary>
		public void ListMacros(System.Text.StringBuilder htmlStringBuilder, bool insertHtmlHead, bool insertHtmlFoot)
		{
		    if (insertHtmlHead)
		    {
                htmlStringBuilder.Append("<html>\n<head>\n");
                htmlStringBuilder.Append("<title>Macros</title>\n");
                htmlStringBuilder.Append("<style type=\"text/css\">\n");
                htmlStringBuilder.Append("body,table { font-family:'Arial',sans-serif; }\n");
                htmlStringBuilder.Append("th,td { padding:0.4ex; }\n");
                htmlStringBuilder.Append("th { background-color:#333333; color:#ffffff; text-align:left; }\n");
                htmlStringBuilder.Append("td { vertical-align:top; }\n");
                htmlStringBuilder.Append("td.macro { font-family:'Courier New',monospace; word-wrap:break-word; padding-left:2.9em; text-indent:-2.5em; }\n");
                htmlStringBuilder.Append("td.odd { background-color:#ffffff; }\n");
                htmlStringBuilder.Append("td.even { background-color:#eeeeee; }\n");
                htmlStringBuilder.Append("</style>\n");
                htmlStringBuilder.Append("</head>\n<body>\n");
                htmlStringBuilder.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\n");
                htmlStringBuilder.Append("<tr><th>Class</th><th>Macro</th><th>Attributes</th></tr>\n");
            }
            
			MethodInfo[] methods = m_TargetObject.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // Local to the call, so the row shading of each call starts with "odd".
            bool oddRow = true;
			foreach (MethodInfo method in methods)
			{
			    List<string> attributeStrings = new List<string>();
			    object[] attributes = method.GetCustomAttributes(false);
			    MacroAttribute macroAttribute = null;
			    foreach (object attribute in attributes)
			    {
			        if (attribute is MacroAttribute)
			        {
			            macroAttribute = (MacroAttribute) attribute;
                    }
                    else if (attribute is Attribute)
                    {
                        // Shortens type names for display: "FooMacroAttribute" becomes "Foo" and
                        // "BarAttribute" becomes "Bar".
                        string attributeString = attribute.GetType().Name;
                        if (attributeString.EndsWith("MacroAttribute"))
                        {
                            attributeString = attributeString.Substring(0, attributeString.Length - 14);
                        }
                        if (attributeString.EndsWith("Attribute"))
                        {
                            attributeString = attributeString.Substring(0, attributeString.Length - 9);
                        }
			            attributeStrings.Add(attributeString);
			        }
			    }
			    object[] noDocStrings = method.GetCustomAttributes(typeof(NoDocAttribute), false);
			    if (macroAttribute != null)
			    {
			        if ((noDocStrings == null) || (noDocStrings.Length < 1))
			        {       // Listed macro
                        string macroName = macroAttribute.MacroName;
                        if (macroName == null)
                        {
                            macroName = method.Name;
                        }
                        ParameterInfo[] parameterList = method.GetParameters();
                        List<string> parameters = new List<string>();
			            foreach (ParameterInfo parameter in parameterList)
			            {
			                // Parameters marked LegacyParam are left out of the shown signature.
			                if (parameter.GetCustomAttributes(typeof(LegacyParamAttribute), false).Length <= 0)
			                {   // Parameter name
			                    // Stays "???" for parameter types with no branch below.
			                    string typeName = "???";
			                    // Parameter type
			                    if ((parameter.ParameterType == typeof(byte)) || (parameter.ParameterType == typeof(byte?)) || 
			                        (parameter.ParameterType == typeof(sbyte)) || (parameter.ParameterType == typeof(sbyte?)) || 
			                        (parameter.ParameterType == typeof(short)) || (parameter.ParameterType == typeof(short?)) || 
			                        (parameter.ParameterType == typeof(ushort)) || (parameter.ParameterType == typeof(ushort?)) || 
			                        (parameter.ParameterType == typeof(int)) || (parameter.ParameterType == typeof(int?)) || 
			                        (parameter.ParameterType == typeof(uint)) || (parameter.ParameterType == typeof(uint?)) || 
			                        (parameter.ParameterType == typeof(long)) || (parameter.ParameterType == typeof(long?)) || 
			                        (parameter.ParameterType == typeof(ulong)) || (parameter.ParameterType == typeof(ulong?)))
			                    {
			                        typeName = "integer";
			                    }
			                    else if (parameter.ParameterType == typeof(string))
			                    {
			                        typeName = "text";
			                    }
			                    else if ((parameter.ParameterType == typeof(bool)) || (parameter.ParameterType == typeof(bool?)))
			                    {
			                        typeName = "bool";
			                    }
			                    else if (parameter.ParameterType == typeof(FileReferenceDescription))
			                    {
			                        typeName = "filename";
			                    }
			                    else if ((parameter.ParameterType == typeof(double)) || (parameter.ParameterType == typeof(double?)) || 
			                             (parameter.ParameterType == typeof(decimal)) || (parameter.ParameterType == typeof(decimal?)))
			                    {
			                        typeName = "float";
	                                // A unit attribute replaces "float" with the unit's name.
	                                object[] attributeList = parameter.GetCustomAttributes(typeof(UnitTypeAttribute), false);
	                                if ((attributeList.Length > 0) && (attributeList[0] is UnitTypeAttribute))
	                                {
	                                    UnitTypeAttribute unitTypeAttribute = (UnitTypeAttribute) attributeList[0];
			                            switch (unitTypeAttribute.UnitType)
			                            {
			                                case MacroUnitTypeE.duration:
			                                    typeName = "duration";
			                                    break;
			                                case MacroUnitTypeE.datarate:
			                                    typeName = "datarate";
			                                    break;
			                                case MacroUnitTypeE.frequency:
			                                    typeName = "frequency";
			                                    break;
			                                case MacroUnitTypeE.UI:
			                                    typeName = "UI";
			                                    break;
			                                case MacroUnitTypeE.SI:
			                                    typeName = "SI";
			                                    break;
			                            }
			                        }
			                    }
			                    else if ((parameter.ParameterType == typeof(RawdataDescription)) || 
			                             (parameter.ParameterType == typeof(RawdataDescription[])))
			                    {
			                        typeName = "rawdata";
			                    }
			                    else if ((parameter.ParameterType == typeof(SymbolDescription)) || 
			                             (parameter.ParameterType == typeof(SymbolDescription[])))
			                    {
			                        typeName = "symbol";
			                    }
			                    else if ((parameter.ParameterType == typeof(PatternBlockDescription)) || 
			                             (parameter.ParameterType == typeof(PatternBlockDescription[])))
			                    {
			                        typeName = "rawdata|symbol|filename";
			                    }
			                    else if ((parameter.ParameterType.BaseType == typeof(Enum)))
			                    {       // Enumeration
			                        typeName = "option";
			                    }
			                    else if (parameter.ParameterType == typeof(IntegerOrOptionArgument))
			                    {
			                        typeName = "integer|option";
			                    }
			                    
			                    // Parameter whole
			                    string parameterName = parameter.Name;
			                    // A parameter counts as optional when it has a declared default,
			                    // including null. Bool parameters are also bracketed because
			                    // GetArgument always binds them.
			                    bool parameterIsOptional = ((parameter.DefaultValue == null) || 
			                        (parameter.DefaultValue.GetType() != typeof(DBNull)));
			                    bool parameterIsBool = (parameter.ParameterType == typeof(bool));
			                    if (parameterIsOptional || parameterIsBool)
			                    {
			                        // The entities make the angle brackets show as text, so a
			                        // required count renders as count=<integer> and an optional
			                        // one as [count=<integer>].
			                        parameters.Add("[" + parameterName + "=&lt;" + typeName + "&gt;]");
			                    }
			                    else
			                    {
			                        parameters.Add(parameterName + "=&lt;" + typeName + "&gt;");
			                    }
			                }
			            }
			            string rowClass = (oddRow ? "odd" : "even");

			            htmlStringBuilder.Append("<tr>");
                        htmlStringBuilder.Append("<td class=\"" + rowClass + "\">" + this.m_TargetObject.GetType().Name + "</td>");
                        htmlStringBuilder.Append("<td class=\"" + rowClass + " macro\">" + macroName + 
                                                 "(" + string.Join(", ", parameters.ToArray()) + ")</td>");
                        htmlStringBuilder.Append("<td class=\"" + rowClass + "\">" + string.Join(", ", attributeStrings.ToArray()) + "</td>");
                        htmlStringBuilder.Append("</tr>\n");
                        
                        oddRow = !oddRow;
                    }
			    }
			}
            
		    if (insertHtmlFoot)
		    {
		       htmlStringBuilder.Append("</table>\n</body>\n</html>");
		    }
		}
	}
}
