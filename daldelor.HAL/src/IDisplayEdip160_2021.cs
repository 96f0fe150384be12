using System;
using System.Drawing;
using daldelor.Logging;

namespace daldelor.HAL
{
    /// <summary>
    /// Specifies text alignment.
    /// </summary>
    public enum StringAlign
    {
        /// <summary>
        /// Left
        /// </summary>
        Near,

        /// <summary>
        /// Center
        /// </summary>
        Center,

        /// <summary>
        /// Right
        /// </summary>
        Far
    }

    /// <summary>
    /// IDisplayEdip160_2021 interface
    /// </summary>
    public interface IDisplayEdip160_2021 : IBaseHardwareDescription_2, IDisposable
    {
        #region write text and draw objects
        /// <summary>
        /// Enables or disables displaying '0' as 'O'.
        /// </summary>
        bool Show0AsO { set; }

        /// <summary>
        /// Write text on position (x,y).
        /// </summary>
        /// <param name="PosX">X-Pos in Pixel</param>
        /// <param name="PosY">Y-Pos in Pixel</param>
        /// <param name="Text">String to write</param>
        /// <param name="Font">Font to use</param>
        /// <param name="ZoomX">ZoomFactor X</param>
        /// <param name="ZoomY">ZoomFactor Y</param>
        bool WriteText(int PosX, int PosY, string Text, int Font, int ZoomX, int ZoomY);

        /// <summary>
        /// Write text on position (x,y) with current font.
        /// </summary>
        bool WriteText(int posX, int posY, string Text);

        /// <summary>
        /// Erase area defined by (x,y) -> (x+w, y+h)
        /// </summary>
        bool ClearArea(int x, int y, int w, int h);

        /// <summary>
        /// Fill area defined by (x,y) -> (x+w, y+h)
        /// </summary>
        bool FillArea(int x, int y, int w, int h);

        /// <summary>
        /// Invert area defined by (x,y) -> (x+w, y+h)
        /// </summary>
        bool InvertArea(int x, int y, int w, int h);

        /// <summary>
        /// Define brushsize.
        /// </summary>
        bool SetBrushSize(int h, int v);

        /// <summary>
        /// Define drawcolor black.
        /// </summary>
        bool SetDrawColorBlack();

        /// <summary>
        /// Define drawcolor grey.
        /// </summary>
        bool SetDrawColorGray();

        /// <summary>
        /// Define drawcolor light-grey.
        /// </summary>
        bool SetDrawColorLightGray();
        #endregion       

        /// <summary>
        /// Sets, how characters shall be written.
        /// </summary>
        /// <param name="mode">Text writing mode</param>
        bool SetTextLinkMode(DisplayEdip160TextLinkModes mode);

        /// <summary>
        /// Draws a line from point (x,y) to point (x2,y2).
        /// </summary>
        bool DrawLine(int x, int y, int x2, int y2);
        
        /// <summary>
        /// Draws a rectangle of size(x2,y2) from point (x,y) to point (x2,y2).
        /// </summary>
        bool DrawRectangle(int x, int y, int x2, int y2);
       
        /// <summary>
        /// Draws a point at position (x,y).
        /// </summary>
        bool DrawPoint(int x, int y);

        /// <summary>
        /// Loads a picture. Reads from binary stream.
        /// </summary>
        bool LoadPicture(int x, int y, byte[] data);

        /// <summary>
        /// Loads picture from clipboard.
        /// </summary>
        bool LoadPictureFromClipboard(int x, int y);

        /// <summary>
        /// Copies an area from the screenbuffer to the clipboard.
        /// </summary>
        bool SaveAreaToClipboard(int x, int y, int x2, int y2);
        
		/// <summary>
		/// Copies an area from the screenbuffer to the clipboard.
		/// </summary>
		bool SaveAreaToClipboard(Rectangle rect);
        
		/// <summary>
		/// Loads a picture from an internal flash slot.
		/// </summary>
		bool LoadPictureFromSlot(byte slotnumber, int x, int y);

        /// <summary>
        /// Configures the displays backlight brightness.
        /// </summary>
        bool SetBrightness(int percent);

        /// <summary>
        /// Enabled or disables the display backlight.
        /// </summary>
        bool DisplayBacklight { set; }

        /// <summary>
        /// Sets the time after which the display shall soft-dim.
        /// </summary>
        int DisplaySoftDimmTime { set; }

        /// <summary>
        /// Writes a custom command to the display.
        /// </summary>
        bool WriteCommand(byte[] cmd);
        
        /// <summary>
        /// Initialize.
        /// </summary>
        bool Init(ILogger logger);

        /// <summary>
        /// Activate.
        /// </summary>
        bool Activate();
        
        /// <summary>
        /// Deactivate.
        /// </summary>
        bool Deactivate();
        
        /// <summary>
        /// Clear display area.
        /// </summary>
        bool ClearScreen();
        
        /// <summary>
        /// Define font to use.
        /// </summary>
        bool SetFont(int font);
        
        /// <summary>
        /// Define zoom factors.
        /// </summary>
        bool SetZoom(int zoomX, int zoomY);

		/// <summary>
		/// Sets the text alignment.
		/// </summary>
		void SetTextAlign(StringAlign align);

        #region Button handling
        /// <summary>
        /// Event raised when the edip button was pressed.
        /// </summary>
        event EventHandler ButtonPressed;

        /// <summary>
        /// Enables or disables the situation where a keys button press is 
        /// reported
        /// </summary>
        bool EnableButton { get; set; }
        #endregion Button handling
    }
}
