using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.Resources;

namespace TeldaTia
{
    /// <summary>
    /// Defines gradient style.
    /// </summary>
    public enum GradientMode
    {
        /// <summary>
        /// Vertical Gradient Diagram
        ///        ^Color1
        ///        |
        ///        v Color2   
        /// </summary> 
        Vertical,
        /// <summary>
        /// Vertical Center Gradient Diagram
        ///        ^Color1
        ///        |
        ///        o Color3
        ///        |
        ///        v Color2   
        /// </summary>

        VerticalCenter,
        /// <summary>
        /// Horizontal Gradient Diagram
        ///
        ///    Color1 ->  Color2
        ///
        /// </summary> 
        Horizontal,
        /// <summary>
        /// Horizontal Center Gradient Diagram
        ///
        ///    Color1 -> Color3 -> Color2
        ///
        /// </summary> 
        HorizontalCenter,
        /// <summary>
        /// Diagonal backwards
        ///      o Color1
        ///     / 
        /// Color3  
        ///    / 
        ///   o Color2
        /// </summary>
        Diagonal,
    };
}
