using System;

using System.IO;
using TelbeRen.ValiFrame.Base;
using System.Xml.Serialization;
using System.Reflection;

using B = TelbeRen.ValiFrame.Base;

namespace TelbeRen.ConformanceTestsPlugInFramework.Utilities
{
    /// <summary>
    /// Builds the two XML description files by plain string concatenation, not by serialization.
    /// Values are inserted as they are, so any escaping has to happen before they reach these
    /// methods.
    /// </summary>
    public class XmlFileWriter
    {
        /// <summary>
        /// Writes the parameter template. The hidden PropertiesEditable switch always comes first,
        /// then one Property element for each entry in properties that is not skipped. A null
        /// properties array throws at the loop, and an empty one still yields a valid file holding
        /// only the hidden switch.
        /// </summary>
        public static void WriteModelFile(string filename, 
                                          string functionalBlockName,
                                          VFObject[] properties,
                                          string hardwareDriverClass = "TelbeRen.ConformanceTestsPlugInFramework.TestModel.HardwareDrivers.TestHardwareDriver",
                                          bool expertMode = false)
        {
            // functionalBlockName goes into the Name attribute and into each FunctionalBlock
            // element, and hardwareDriverClass goes into both the driver Name and the ClassName
            // attribute. Both are inserted unescaped, and the driver type is always resolved from
            // the TelbeRen.ConformanceTestsPlugInFramework assembly.
            string xmlContent = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n"
                              + "<HAL xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n"
                              + "     xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\n"
                              + "     xsi:schemaLocation=\"http://www.agilent.com/schemas/M8000/ComponentTemplate ../../../../M80XX/Agilent.SeriesM80XX.Core/InstrumentState/ComponentTemplate.xsd\"\r\n"
                              + "     xmlns=\"http://www.agilent.com/schemas/M8000/ComponentTemplate\"\r\n"
                              + "     Name=\"" + functionalBlockName + "\">\r\n"
                              + "  <BehaviourDefinition>\r\n" 
                              + "    <EvalHandlers>\r\n" 
                              + "      <EvalHandler>\r\n" 
                              + "        <Name>TestEnableEvalHandler</Name>\r\n"
                              + "        <ExecutionOrder type=\"System.Int32\">0</ExecutionOrder>\r\n"                               
                              + "        <Type ClassName=\"TelbeRen.ConformanceTestsPlugInFramework.TestModel.EvalHandlers.TestEnableEvalHandler\" AssemblyName=\"TelbeRen.ConformanceTestsPlugInFramework\"/>\r\n"
                              + "      </EvalHandler>\r\n" 
                              + "    </EvalHandlers>\r\n"
                              + "    <HardwareDrivers>\r\n"
                              + "      <HardwareDriver>\r\n"
                              + "        <Name>" + hardwareDriverClass + "</Name>\r\n"
                              + "        <ExecutionOrder type=\"System.Int32\">0</ExecutionOrder>\r\n"
                              + "        <Type ClassName=\"" + hardwareDriverClass + "\" AssemblyName=\"TelbeRen.ConformanceTestsPlugInFramework\"/>\r\n"
                              + "      </HardwareDriver>\r\n"
                              + "    </HardwareDrivers>\r\n"
                              + "  </BehaviourDefinition>\r\n"
                              + "  <Properties>\r\n"
                              + "\r\n"
                              + "<Property>\r\n"
                              + "      <FunctionalBlock>Acquisition Parameters</FunctionalBlock>\r\n"
                              + "      <Name>PropertiesEditable</Name>\r\n"
                              + "      <UIInfo>\r\n"
                              + "        <FriendlyName>Enable editing of the properties in the property grid.</FriendlyName>\r\n"
                              + "        <Description>This property is just hidden property this is used to somehow bind the Run button status so that properties in the PropertyGrid are disabled, need to do that since logic goes inside the eval handlers.</Description>\r\n"
                              + "      </UIInfo>\r\n"
                              + "      <Value last=\"true\" min=\"false\" max=\"true\" default=\"true\" type=\"System.Boolean\">true</Value>\r\n"
                              + "      <IsInternal type=\"System.Boolean\">False</IsInternal>\r\n"
                              + "      <IsVisible type =\"System.Boolean\">False</IsVisible>\r\n"
                              + "      <IsReadOnly type=\"System.Boolean\">False</IsReadOnly>\r\n"
                              + "    </Property>";

            xmlContent += "\r\n";

            // Properties with these names are left out because they appear as duplicates, and
            // properties with NotVisible visibility are never shown. Name matching is exact and
            // case-sensitive.
            for (int i = 0; i < properties.Length; i++)
            {                              
                // combination of properties that are duplicated
                if (properties[i].Name == "Procedure Error Case Behavior" ||
                    properties[i].Name == "Procedure Failed Case Behavior" ||
                    properties[i].Name == "Repetitions" ||
                    properties[i].Visibility == VFVisibilityE.NotVisible)
                    continue;

                string fblockname = functionalBlockName;

                // A non-empty Category overrides the functional block name for this property only.
                // Null and empty strings both fall back to functionalBlockName.
                if (properties[i].Category != null && properties[i].Category != string.Empty)
                {
                    fblockname = properties[i].Category;
                }

                string propertyLine = "  <Property>\r\n"
                                      + "      <FunctionalBlock>" + fblockname + "</FunctionalBlock>\r\n"
                                      + "      <Name>" + Helper.GetPropertiesXmlFriendlyName(properties[i].Name) + "</Name>\r\n"
                                      + "      <UIInfo>\r\n"
                                      + "        <FriendlyName>" + properties[i].Name + "</FriendlyName>";

                                        // An empty or null description is written as a single
                                        // non-breaking space, U+00A0, so the Description element
                                        // is never empty.
                                        if (string.IsNullOrEmpty(properties[i].Description))
                                        {
                                            // Currently in use, M80XX XML need a real description or a non-breaking space, otherwise unit tests fail if description empty
                                            propertyLine += "<Description>" + "\u00A0" + "</Description>";    
                                        }
                                        else        
                                        {
                                            // replace < and > with a space since they break XML
                                            string tmpstr = properties[i].Description.Replace("<", " ");
                                            tmpstr = tmpstr.Replace(">", " ");                                
                                            propertyLine += "<Description>" + tmpstr + "</Description>";    
                                        }
                        
                        // Every generated property gets the same SortKey.
                        propertyLine += "<SortKey>CB</SortKey>" +
                                      "</UIInfo>";

                Type t = properties[i].GetType();

                // The switch matches the exact runtime type name, not the inheritance chain. A
                // subclass of any of these types reaches the default branch and throws, so every
                // new property type needs its own case here.
                switch (t.Name)
                {
                    case "VFValue":
                        {
                            // Use the casting to extract the values like "min" and ""max" specifically defined for VFValue
                            VFValue prop = (VFValue)properties[i];
                            string unit = "";
                            // The two placeholder units NoUnit and Unknown produce no unit attribute at all,
                            // not an empty one.
                            if(prop.Unit != UnitType.NoUnit && prop.Unit != UnitType.Unknown)
                            {
                                unit = "unit=\"" + VFValue.UnitText(prop.Unit) + "\"";
                            }

                            // Min, max and default are converted with the invariant culture, so they
                            // always use a dot as the decimal separator.
                            propertyLine += "<Value min=\"" + Convert.ToString(prop.MinLimit, System.Globalization.CultureInfo.InvariantCulture) + "\" max=\"" + Convert.ToString(prop.MaxLimit, System.Globalization.CultureInfo.InvariantCulture) + "\" default=\"" + Convert.ToString(prop.Value, System.Globalization.CultureInfo.InvariantCulture) + "\" " + unit + " type=\"System.Double\"></Value>";
                        }
                        break;
                    case "VFRange":
                        B.VFRange rangeprops = (B.VFRange)properties[i];
                        // Ranges have no numeric limits here. Their default is whatever the range
                        // object's ToString returns, typed as a string.
                        propertyLine += "<Value min=\"\" max=\"\" default=\"" + rangeprops + "\" type=\"System.String\"></Value>";
                        break;
                    case "VFInteger":
                        {
                            B.VFInteger vfi = (B.VFInteger)properties[i];
                            propertyLine += "<Value min=\"" + vfi.MinLimit + "\" max=\"" + vfi.MaxLimit + "\" default=\"" + vfi.Value + "\" type=\"System.Int32\"></Value>";
                        }
                        break;
                    case "VFString":
                        {
                            B.VFString vfi = (B.VFString)properties[i];
                            propertyLine += "<Value min=\"\" max=\"\" default=\"" + vfi.Value + "\" type=\"System.String\"></Value>";
                        }
                        break;
                    case "VFBoolean":
                        {
                            B.VFBoolean vfi = (B.VFBoolean)properties[i];
                            // The boolean default is written by bool.ToString, which gives "True"
                            // or "False", while min and max are written in lower case.
                            propertyLine += "<Value min=\"false\" max=\"true\" default=\"" + vfi.Value + "\" type=\"System.Boolean\"></Value>";
                        }
                        break;
                    case "VFEnum`1":
                        {
                            // VFEnum is generic, so its runtime type name carries the arity suffix
                            // "`1" and there is no single closed type to cast to. Going through
                            // dynamic reaches GetEnumValues and Value for whichever enum it wraps.
                            // The first and last enum value names become min and max. The value's
                            // full type name and its assembly name are written so the reader can
                            // load that enum type.
                            dynamic enumprops = Convert.ChangeType(properties[i], t);
                            propertyLine += "<Value min=\""
                                + enumprops.GetEnumValues()[0].ToString()
                                + "\" max=\"" + enumprops.GetEnumValues()[enumprops.GetEnumValues().Length-1].ToString()
                                + "\" default=\"" + enumprops.Value.ToString()
                                + "\" type=\"" + enumprops.Value.GetType().ToString()
                                + "\" AssemblyName=\"" + enumprops.Value.GetType().Assembly.GetName().Name + "\"></Value>";
                        }
                        break;
                    case "VFValueArray1D":
                        {
                            // Default un-ideal behavior, since we don't know what the values are in the array 
                            // we instead return a string type in the default line, allow it to be editable, but
                            // don't validate string since the property will not be used anywhere
                            // Test that matches the corresponding C# types:
                            // e.g. {TelbeRen.ValiFrame.Base.VFValueArray1D}"
                            
                            B.VFValueArray1D valarray = (B.VFValueArray1D)properties[i];
                            // The array types below are all written as strings with empty limits,
                            // and the default is the array object's ToString.
                            propertyLine += "<Value min=\"\" max=\"\" default=\"" + valarray + "\" type=\"System.String\"></Value>";                            
                            
                        }
                        break;
                    case "VFNumberArray1D":
                        {
                            // Default un-ideal behavior, since we don't know what the values are in the array 
                            // we instead return a string type in the default line, allow it to be editable, but
                            // don't validate string since the property will not be used anywhere
                            // Test that matches the corresponding C# types:
                            // e.g. [TelbeRen.ValiFrame.Base.VFNumberArray1D]"
                            
                            B.VFNumberArray1D valarray = (B.VFNumberArray1D)properties[i];
                            propertyLine += "<Value min=\"\" max=\"\" default=\"" + valarray + "\" type=\"System.String\"></Value>"; 
                        }
                        break;
                    case "VFStringArray1D":
                        {
                            // Default un-ideal behavior, since we don't know what the values are in the array 
                            // we instead return a string type in the default line, allow it to be editable, but
                            // don't validate string since the property will not be used anywhere
                            // Test that matches the corresponding C# types:
                            // e.g. {TelbeRen.ValiFrame.Base.VFStringArray1D}"
                            
                            B.VFStringArray1D valarray = (B.VFStringArray1D)properties[i];
                            propertyLine += "<Value min=\"\" max=\"\" default=\"" + valarray + "\" type=\"System.String\"></Value>";
                        }
                        break;
                    case "VFNumberArray2D":
                        {
                            // Default un-ideal behavior, since we don't know what the values are in the array 
                            // we instead return a string type in the default line, allow it to be editable, but
                            // don't validate string since the property will not be used anywhere
                            // Test that matches the corresponding C# types:
                            // e.g. {TelbeRen.ValiFrame.Base.VFNumberArray2D}"
                            
                            B.VFNumberArray2D valarray = (B.VFNumberArray2D)properties[i];
                            propertyLine += "<Value min=\"\" max=\"\" default=\"" + valarray + "\" type=\"System.String\"></Value>";
                        }
                        break;
                    default:
                        // A single unsupported property aborts the whole method before anything is
                        // written, so no partial file is left on disk.
                        throw new Exception("Invalid Type " + t + " found. Please add this type in the XmlFileWriter");
                }

                propertyLine += "\r\n";

                // ReadOnly and ReadOnlyVisibleInReport properties are always written as not editable and read-only.
                // EditableInExpertMode and Editable properties follow expertMode, so IsEditable and IsReadOnly are
                // always opposites. Any other visibility value gets neither element.
                if (properties[i].Visibility == VFVisibilityE.ReadOnly || properties[i].Visibility == VFVisibilityE.ReadOnlyVisibleInReport)
                {
                    propertyLine += "<IsEditable type=\"System.Boolean\">False</IsEditable>";
                    propertyLine += "\r\n";
                    propertyLine += "<IsReadOnly type=\"System.Boolean\">True</IsReadOnly>";
                    propertyLine += "\r\n";
                }
                else if (properties[i].Visibility == VFVisibilityE.EditableInExpertMode || properties[i].Visibility == VFVisibilityE.Editable)
                {
                    // bool.ToString yields "True" or "False", which matches the capitalisation of
                    // the hidden switch's flags.
                    propertyLine += "<IsEditable type=\"System.Boolean\">" + expertMode.ToString() + "</IsEditable>";
                    propertyLine += "\r\n";
                    propertyLine += "<IsReadOnly type=\"System.Boolean\">" + (!expertMode).ToString() + "</IsReadOnly>";
                    propertyLine += "\r\n";
                }

                propertyLine += "   </Property>";

                xmlContent += propertyLine;
                xmlContent += "\r\n";
            }


            // Closes both Properties and HAL. It must stay after the loop so that every Property
            // element is written inside Properties.
            xmlContent += "  </Properties> </HAL>";

            // StreamWriter with only a path overwrites an existing file and writes UTF-8 without a
            // byte order mark, which agrees with the encoding named in the XML declaration.
            // WriteLine adds one trailing newline after the root element.
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(filename))
            {
                file.WriteLine(xmlContent);
            }
        }

        /// <summary>
        /// Writes the component definition that declares how the plug-in is detected and loaded.
        /// Detection is static with a single instance, and the VISA block is kept only as a
        /// comment.
        /// </summary>
        public static void WriteGlobalModelFile(string filename,
                                                    string procedureFileName,
                                                    string moduleAbstractionLayerClass = "TelbeRen.ConformanceTestsPlugInFramework.TestModel.TestModuleAbstractionLayer")
        {            
            // The explanatory XML comments are emitted as part of the file content. The product
            // number, friendly name and image are fixed, so only procedureFileName and
            // moduleAbstractionLayerClass differ between calls.
            string xmlContent = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" 
                                + "<!---\r\n" 
                                + "Description of a hardware component that can be integrated into the M80XX system.\r\n" 
                                + "This can be an AXIe module, CDR box, Deemphasis box or DUT\r\n" 
                                + "-->\r\n" 
                                + "<ComponentDefinition\r\n" 
                                + "  xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n" 
                                + "  xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\n" 
                                + "  xsi:schemaLocation=\"http://www.agilent.com/schemas/M8000/ComponentDefinition ..\\..\\..\\..\\M80XX\\Agilent.SeriesM80XX.Core\\InstrumentState\\ComponentDefinition.xsd\"\r\n" 
                                + "  xmlns=\"http://www.agilent.com/schemas/M8000/ComponentDefinition\"\r\n" 
                                + ">\r\n" 
                                + "\r\n" 
                                + "  <!-- Describe how the component can be detected -->\r\n" 
                                + "  <Identification>\r\n" 
                                + "    <!--  what is the product number -->\r\n" 
                                + "    <ProductNumber>M8000#3P</ProductNumber>\r\n" 
                                + "    <!-- Some user friendly description for the user interface -->\r\n" 
                                + "    <FriendlyName>C-PHY Conformance Test 213</FriendlyName>\r\n" 
                                + "    <ProductImage>ThreePhase.png</ProductImage>\r\n" 
                                + "    <!-- \r\n" 
                                + "    How can the system detect the component? \r\n" 
                                + "    Detection can be done driven by 3 mechanism that can be active at the same time.\r\n" 
                                + "    1. VISA's FindResource\r\n" 
                                + "       Multiple search patterns can be defined that shall be used to detect the device.\r\n" 
                                + "       The search pattern needs to be either unique for a dedicated instrument, or it must\r\n" 
                                + "       use the IdnQuery (*IDN?) to be matched against the <ProductNumber> defined above.\r\n" 
                                + "    2. Static instantiation without any detection\r\n" 
                                + "       This can be used to statically define that the component is available and shall\r\n" 
                                + "       be inserted into the system with the given number of instances.\r\n" 
                                + "       This mechanism is intended for DUT driver integration.\r\n" 
                                + "    -->\r\n" 
                                + "    <Detection>\r\n" 
                                + "      <!-- what is the VISA resource search pattern to find it -->\r\n" 
                                + "      <!-- This node is optional! -->\r\n" 
                                + "      <!--\r\n" 
                                + "      <VISA>\r\n" 
                                + "        <SearchPatterns>\r\n" 
                                + "          <SearchPattern Pattern=\"PXI?*INSTR\"/>\r\n" 
                                + "          <SearchPattern Pattern=\"USB-PXI?*INSTR\"/>\r\n" 
                                + "          <SearchPattern Pattern=\"OFFLINE?*INSTR\"/>\r\n" 
                                + "        </SearchPatterns>\r\n" 
                                + "        <Verification>\r\n" 
                                + "          <IdQuery Command=\"*IDN?\" Response=\"M8041[A-C].*\"/>\r\n" 
                                + "          <AttributeQuery Name=\"VI_ATTR_MANF_ID\" Response=\"5564\"/>\r\n" 
                                + "          <AttributeQuery Name=\"VI_ATTR_MODEL_CODE\" Response=\"4740\"/>\r\n"  
                                + "        </Verification>\r\n" 
                                + "      </VISA>\r\n" 
                                + "      -->\r\n" 
                                + "      <!--      \r\n" 
                                + "      This node is optional!\r\n" 
                                + "      -->\r\n" 
                                + "      <Static NumberOfInstances=\"1\"/>\r\n" 
                                + "    </Detection>\r\n" 
                                + "  </Identification>\r\n" 
                                + "\r\n" 
                                + "  <!--- Declare what library is implementing the Module Abstraction Layer -->\r\n" 
                                + "  <MAL>\r\n" 
                                + "    <!-- \r\n" 
                                + "    What is the type of the instance that needs to be created for the\r\n" 
                                + "    component.\r\n" 
                                + "    Note: This is not a plugin interface/contract, as the imported library is\r\n" 
                                + "          very likely a native code library that is wrapped by generated code that \r\n" 
                                + "          is not aware of M80XX's plugin framework and doesn't allow multiple\r\n" 
                                + "          inheritance.\r\n" 
                                + "    -->\r\n" 
                                + "    <Type Identifier=\"TP\" ClassName=\"" + moduleAbstractionLayerClass + "\" Assembly=\"TelbeRen.ConformanceTestsPlugInFramework\"/>\r\n" 
                                + "    <!-- The Configuration node is optional, but may be used only once when present -->\r\n" 
                                + "    <!--<Configuration> -->\r\n" 
                                + "    <!-- The configuration node may contain any valid XML data. Nothing in here is being validated by the  -->\r\n" 
                                + "    <!-- -->\r\n" 
                                + "    <!-- underlying XML schema. The data provided here is only intended to be used by the MAL's initialization code. -->\r\n" 
                                + "    <!--\r\n" 
                                + "      <Port>3</Port>\r\n" 
                                + "      <Baud>9600</Baud>\r\n" 
                                + "      <ProductNumber>Demo0815A</ProductNumber>\r\n" 
                                + "      <FriendlyName>Demo Component</FriendlyName>\r\n" 
                                + "      <SerialNumber>DE0123456789</SerialNumber>\r\n" 
                                + "      <HardwareRevision>0</HardwareRevision>\r\n" 
                                + "    </Configuration>-->\r\n" 
                                + "  </MAL>\r\n" 
                                + "\r\n" 
                                + "  <!-- Define which templates need to be loaded in order to bring-up\r\n" 
                                + "  the integration into the instrument state and it's behavioral model. -->\r\n" 
                                + "  <ComponentTemplates>";

            // The template attribute is procedureFileName with ".xml" appended. procedureFileName
            // should therefore be given without an extension, and it has to match the file name
            // produced by WriteModelFile, or the template reference points at the wrong file.
            xmlContent += "    <General identifier=\"System\" requiredOptions=\"\" requiredHwIds=\"\" template=\"" + procedureFileName + ".xml\"/>";
            xmlContent += "\r\n";

            xmlContent += "  </ComponentTemplates>\r\n"
                        + "</ComponentDefinition>";
            

            // The same overwrite and encoding behaviour applies here as in WriteModelFile.
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(filename))
            {
                file.WriteLine(xmlContent);
            }
        }
    }
}
