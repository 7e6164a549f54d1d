/*
 * Fills two caller-supplied lists, unit groups and converter types, from a setup XML file. ReadXml
 * reads DataLoggerSetup.xsd from the file's folder, then calls the base Validate, which loads Doc
 * and throws on any schema warning or error. The unitGroupList section is parsed first, because
 * converter parameters find their unit group by position in that list. Each converterTypeList
 * entry then becomes a ConverterType with its parameters and at most four Y-axis settings. Errors
 * raised during parsing are rethrown with the file name in the message.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DataLogger
{
    class XmlDLSetupRdr : XmlFileIO
    {
        // read from:
        private List<ConverterType> converterTypes;
        /// <summary>
        /// Parameters index into this list by the numeric part of their unitGroup idref minus one,
        /// so its order matters.
        /// </summary>
        private List<UnitList> unitLists;

        /// <summary>
        /// Both lists are held by reference and filled in place, so the caller sees the results
        /// without a return value.
        /// </summary>
        public XmlDLSetupRdr(List<ConverterType> converterTypes, List<UnitList> unitLists)
        {
            this.converterTypes = converterTypes;
            this.unitLists = unitLists;
        }

        public List<ConverterType> ConverterTypes
        {
            get
            {
                return converterTypes;
            }
        }

        // ***** XmlFileIO overrides *****
        public override void ReadXml(String xmlFilename)
        {
            this.DocFileName = xmlFilename;

            // open the schema file
            String schemaFilename;
            // For C:\cfg\setup.xml the schema path is C:\cfg\DataLoggerSetup.xsd; a missing schema
            // makes StreamReader throw before the data file is even checked.
            schemaFilename = Path.Combine(Directory.GetParent(xmlFilename).FullName, "DataLoggerSetup.xsd");
            using (StreamReader schemaReader = new StreamReader(schemaFilename))
                Schema = XmlSchema.Read(schemaReader, null);

            // open the data file, validate and create the DataLoggerSetup object
            if (!File.Exists(this.DocFileName))
            {
                // Thrown outside the try block, so it is not wrapped with the file name.
                throw new System.IO.FileNotFoundException();
            }

            // Validation failures are also outside the try and surface as the base class's
            // InvalidOperationException, which carries the line number.
            this.Validate();

            // Numbers inside parse with the en-GB format, so "1,000.5" reads as 1000.5 whatever
            // the machine culture.
            try
            {
                // use CultureInfo for thousand separators and decimal places
                NumberFormatInfo nf = CultureInfo.GetCultureInfo("en-GB").NumberFormat; // UK culture so we use the correct decimal places

                // descend down into the tree
                XmlElement root = Doc.DocumentElement;
                XmlElement ug = (XmlElement)root["unitGroupList"];
                // Existing entries are cleared only when the section has child nodes, so an empty
                // section keeps the caller's current list.
                if (ug.ChildNodes.Count > 0)
                {
                    this.unitLists.Clear();
                }

                foreach (XmlNode unitListNode in ug.ChildNodes)
                {
                    // Non-element children such as comments are skipped.
                    if (unitListNode.NodeType == XmlNodeType.Element)
                    {
                        // unit group tag found
                        UnitList unitList = new UnitList(Int32.Parse(unitListNode.Attributes["id"].Value.Substring(1)),
                            unitListNode.Attributes["name"].Value);
                        // Ids drop their first character before parsing, so an id such as "x12"
                        // yields 12.
                        foreach (XmlNode uNode in unitListNode["unitList"].ChildNodes)
                        {
                            if (uNode.NodeType == XmlNodeType.Element)
                            {
                                // unit node found
                                Unit unit = new Unit(Int32.Parse(uNode.Attributes["id"].Value.Substring(1)),
                                    uNode.Attributes["name"].Value,
                                    Double.Parse(uNode["factor"].InnerText, nf),
                                    uNode["offset"] == null ? 0 : Double.Parse(uNode["offset"].InnerText, nf));
                                // The factor element is required, and offset defaults to 0 when
                                // absent.
                                unitList.Add(unit);
                            }
                        }

                        // get selected Unit
                        unitList.SelectedUnit = unitList.GetUnitById(Int32.Parse(unitListNode["selectedUnit"].Attributes["idref"].Value.Substring(1)));
                        // SelectedUnit is looked up by idref with the same first-character strip;
                        // an idref that matches no unit leaves it null.
                        unitLists.Add(unitList);
                    }
                }

                ConverterType converterType;

                XmlElement ct = (XmlElement)root["converterTypeList"];
                // Follows the same clear-only-if-non-empty rule as the unit groups.
                if (ct.ChildNodes.Count > 0)
                {
                    this.converterTypes.Clear();
                }

                foreach (XmlNode converterTypeNode in ct.ChildNodes)
                {
                    if (converterTypeNode.NodeType == XmlNodeType.Element)
                    {
                        String converterTypeName = converterTypeNode.Attributes["name"].Value;
                        byte[] converterTypeCg =
                            Encoding.UTF8.GetBytes(converterTypeNode.Attributes["cg"].Value);   // since it's read as UTF8 by ReadTagEncoded(PicTag)

                        ParameterList parameters = new ParameterList();

                        foreach (XmlNode parameterNode in converterTypeNode["paramList"].ChildNodes)
                        {
                            if (parameterNode.NodeType == XmlNodeType.Element)
                            {
                                Parameter parameter = null;
                                // The parameter id uses the same first-character strip; later,
                                // yAxes look parameters up by this id.
                                int id = Int32.Parse(parameterNode.Attributes["id"].Value.Substring(1));
                                String pName = parameterNode.Attributes["name"].Value;
                                int parameterNumber;
                                // cyclicObject is tested first, so if both object kinds are
                                // present the parameter is cyclic; with neither, parsing fails.
                                if (parameterNode["cyclicObject"] != null)
                                {
                                    parameterNumber = Int32.Parse(parameterNode["cyclicObject"].Attributes["no"].Value);
                                    parameter = new CyclicParameter(id, parameterNumber, pName);
                                }
                                else if (parameterNode["broadcastObject"] != null)
                                {
                                    parameterNumber = Int32.Parse(parameterNode["broadcastObject"].Attributes["no"].Value, nf);
                                    // The type attribute must be an exact System.TypeCode member
                                    // name such as "Int16", because Enum.Parse is case-sensitive
                                    // here.
                                    TypeCode typeCode = (TypeCode)Enum.Parse(typeof(TypeCode), parameterNode["broadcastObject"].Attributes["type"].InnerText);
                                    parameter = new BCastParameter(id, parameterNumber, pName);
                                    (parameter as BCastParameter).SetBroadcastParameter(Int32.Parse(parameterNode["broadcastObject"].Attributes["offset"].Value),
                                                                    typeCode);
                                }
                                else
                                {
                                    throw new Exception("Parameter: " + pName + ", under converter: " + converterTypeName + ", does not have a cyclic or broadcast object defined.");
                                }

                                // get the selected unit
                                if (parameterNode["unitGroup"] != null)
                                {
                                    // The idref number is used as a 1-based position, not matched
                                    // against GroupId, so "g2" takes unitLists[1]; groups must
                                    // appear in id order starting at 1.
                                    parameter.UnitList = unitLists[Int32.Parse(parameterNode["unitGroup"].Attributes["idref"].Value.Substring(1)) - 1];
                                }
                                else if (parameterNode["fixedUnit"] != null)
                                {
                                    XmlElement fixedUnitElement = (XmlElement)parameterNode["fixedUnit"];
                                    // A fixed unit reads only a name and a factor; its id and
                                    // offset are 0.
                                    parameter.FixedUnit = new Unit(0, fixedUnitElement.Attributes["name"].Value,
                                                                      Double.Parse(fixedUnitElement["factor"].InnerText, nf),
                                                                      0);
                                }
                                else
                                {
                                    throw new Exception("Parameter: " + pName + ", under converter: " + converterTypeName + ", does not have a unit defined.");
                                }

                                parameters.Add(parameter);
                            }
                        }

                        converterType = new ConverterType(converterTypeName, converterTypeCg, parameters);

                        // add y axes
                        YAxisSettings[] yAxesSettings = new YAxisSettings[DataLoggerControl.MAX_TRACES];
                        // Counts only element children, so comments between yAxis entries do not
                        // use up slots.
                        int iAxis = 0;
                        foreach (XmlNode yAxisNode in converterTypeNode["yAxes"].ChildNodes)
                        {
                            if (yAxisNode.NodeType == XmlNodeType.Element)
                            {
                                // Slots 0 to 3 are allowed, so a fifth yAxis element throws.
                                if (iAxis > 3)
                                {
                                    throw new Exception("Too many yAxes in " + this.DocFileName);
                                }

                                yAxesSettings[iAxis] = new YAxisSettings();
                                yAxesSettings[iAxis].Enabled = Boolean.Parse(yAxisNode["enabled"].InnerText);

                                // The idref is resolved only among this converter's parameters,
                                // not those of other converters.
                                Parameter param = parameters.GetParameterById(Int32.Parse(yAxisNode["param"].Attributes["idref"].Value.Substring(1)));

                                if (param == null)
                                {
                                    throw new Exception("Y Axis parameter: " + yAxisNode["param"].Attributes["idref"].Value + " not defined in converter block for " + converterTypeName);
                                }

                                yAxesSettings[iAxis].Parameter = param;

                                yAxesSettings[iAxis].YAxisMin = Double.Parse(yAxisNode["yMin"].InnerText, nf);
                                yAxesSettings[iAxis].YAxisMax = Double.Parse(yAxisNode["yMax"].InnerText, nf);

                                Color yAxisColour = Color.Empty;
                                // argbColor wins over color; it is a signed 32-bit integer, e.g.
                                // "-16777216" is opaque black (0xFF000000).
                                if (yAxisNode["argbColor"] != null)
                                {
                                    yAxisColour = Color.FromArgb(Int32.Parse(yAxisNode["argbColor"].InnerText));
                                }
                                else if (yAxisNode["color"] != null)
                                {
                                    yAxisColour = Color.FromName(yAxisNode["color"].InnerText);
                                }
                                else
                                {
                                    throw new Exception("Colour for parameter: " + yAxesSettings[iAxis].Parameter.Name + ", not defined.");
                                }

                                yAxesSettings[iAxis].LineColour = yAxisColour;

                                yAxesSettings[iAxis].LineDashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), yAxisNode["dashStyle"].InnerText);
                                // lineWidth and symbolSize parse as unsigned integers before being
                                // stored in float fields, so "2.5" fails to parse.
                                yAxesSettings[iAxis].LineWidth = UInt32.Parse(yAxisNode["lineWidth"].InnerText);
                                yAxesSettings[iAxis].SymbolType = (ZedGraph.SymbolType)Enum.Parse(typeof(ZedGraph.SymbolType), yAxisNode["symbolType"].InnerText);
                                yAxesSettings[iAxis].SymbolSize = UInt32.Parse(yAxisNode["symbolSize"].InnerText);

                                iAxis++;
                            }
                        }
                        // Slots beyond the last yAxis element stay null.
                        converterType.YAxesSettings = yAxesSettings;

                        this.converterTypes.Add(converterType);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Only the message survives; the original exception type and stack trace are not
                // carried over.
                throw new Exception("Error in " + this.DocFileName + ": " + e.Message);
            }
        }
    }
}
