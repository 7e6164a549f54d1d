/*
 * Holds the display settings for one Y-axis trace: the plotted parameter, its value range, and
 * line and symbol styling. The parameterless constructor keeps the field defaults, and
 * XmlDLSetupRdr overwrites each field from the setup file.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZedGraph;

namespace DataLogger
{
    public class YAxisSettings : ICloneable
    {
        /// <summary>
        /// Defaults are enabled, range 0 to 100, width 4, black, a VDash symbol of size 1;
        /// LineDashStyle takes the zero value, Solid.
        /// </summary>
        public bool Enabled = true;
        /// <summary>
        /// Null until assigned; the setup reader always sets it from a yAxis param idref.
        /// </summary>
        public Parameter Parameter;
        public Double YAxisMin;
        public Double YAxisMax = 100.0;
        public DashStyle LineDashStyle;
        public float LineWidth = 4.0f;
        public Color LineColour = Color.Black;
        public SymbolType SymbolType = SymbolType.VDash;
        public float SymbolSize = 1.0f;

        public YAxisSettings()
        {
        }

        public YAxisSettings(Boolean enabled, Parameter parameter, Double yAxisMin, Double yAxisMax, DashStyle lineDashStyle, float lineWidth, Color lineColour, SymbolType symbolType, float symbolSize)
        {
            Enabled = enabled;
            this.Parameter = parameter;
            YAxisMin = yAxisMin;
            YAxisMax = yAxisMax;
            LineDashStyle = lineDashStyle;
            LineWidth = lineWidth;
            LineColour = lineColour;
            SymbolType = symbolType;
            SymbolSize = symbolSize;
        }

        /// <summary>
        /// Value fields are copied, but the copy shares the same Parameter object as the original.
        /// </summary>
        public YAxisSettings Clone()
        {
            return new YAxisSettings(Enabled, Parameter, YAxisMin, YAxisMax, LineDashStyle, LineWidth, LineColour, SymbolType, SymbolSize);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
