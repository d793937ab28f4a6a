/*
 * Renders a chart movie to a GIF file. The SWF is loaded into an SWFToImage converter, and the
 * chart XML is passed to it as the "dataxml" variable. The code then waits, captures the chosen
 * frame and saves the result. The path overloads read the XML from disk and forward to the XML
 * overloads. The WaitingTime overloads differ only in how long they pause.
 */
using System;
using SolraDex.Public.FusionChart2Img;
using SWFToImage;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.IO;

namespace SolraDex.Public.FusionChart2Img
{
    public class FusionChart2Img
    {
        public static void FusionChartToImageFromDataXmlPath(int ImageHeight, int ImageWidth, string InputSWFFile, string DataXmlPath, int FrameIndex, string ImageFile)
        {
            // Line breaks are stripped here and again in the callee, so the XML always reaches the
            // movie as a single line.
            FusionChart2Img.FusionChartToImageFromDataXml(ImageHeight, ImageWidth, InputSWFFile, System.IO.File.ReadAllText(DataXmlPath).Replace("\r", "").Replace("\n", ""), FrameIndex, ImageFile);
        }

        public static void FusionChartToImageFromDataXmlPath(int ImageHeight, int ImageWidth, string InputSWFFile, string DataXmlPath, int FrameIndex, string ImageFile, int WaitingTime)
        {
            FusionChart2Img.FusionChartToImageFromDataXml(ImageHeight, ImageWidth, InputSWFFile, System.IO.File.ReadAllText(DataXmlPath).Replace("\r", "").Replace("\n", ""), FrameIndex, ImageFile, WaitingTime);
        }

        public static void FusionChartToImageFromDataXml(int ImageHeight, int ImageWidth, string InputSWFFile, string DataXml, int FrameIndex, string ImageFile)
        {
            SWFToImageObjectClass sWFToImageObjectClass = new SWFToImageObjectClass();
            sWFToImageObjectClass.InputSWFFileName = InputSWFFile;
            sWFToImageObjectClass.ImageHeight = ImageHeight;
            sWFToImageObjectClass.ImageWidth = ImageWidth;
            sWFToImageObjectClass.ImageOutputType = TImageOutputType.itGIF;
            sWFToImageObjectClass.Execute_Begin();
            // The data is set only after Execute_Begin, with CR and LF removed.
            sWFToImageObjectClass.Execute_SetVariable("dataxml", DataXml.Replace("\r", "").Replace("\n", ""));
            sWFToImageObjectClass.FrameIndex = FrameIndex;
            // Blocks the calling thread for a fixed 2000 ms before the frame is captured.
            System.Threading.Thread.Sleep(2000);
            sWFToImageObjectClass.Execute_GetImage();
            sWFToImageObjectClass.Execute_End();
            // Only a backslash counts as a separator. For example, "C:\out\c.gif" creates "C:\out"
            // if it is missing, while a name with no backslash or with one at index 0 skips folder
            // creation.
            int index = ImageFile.LastIndexOf('\\');
            if (index > 0)
            {
                string str = ImageFile.Substring(0, index);
                if (!System.IO.Directory.Exists(str))
                    System.IO.Directory.CreateDirectory(str);
            }
            // Saving comes after Execute_End, so it writes the image captured before the session
            // closed.
            sWFToImageObjectClass.SaveToFile(ImageFile);
        }

        public static void FusionChartToImageFromDataXml(int ImageHeight, int ImageWidth, string InputSWFFile, string DataXml, int FrameIndex, string ImageFile, int WaitingTime)
        {
            SWFToImageObjectClass sWFToImageObjectClass = new SWFToImageObjectClass();
            sWFToImageObjectClass.InputSWFFileName = InputSWFFile;
            sWFToImageObjectClass.ImageHeight = ImageHeight;
            sWFToImageObjectClass.ImageWidth = ImageWidth;
            sWFToImageObjectClass.ImageOutputType = TImageOutputType.itGIF;
            sWFToImageObjectClass.Execute_Begin();
            sWFToImageObjectClass.Execute_SetVariable("dataxml", DataXml.Replace("\r", "").Replace("\n", ""));
            sWFToImageObjectClass.FrameIndex = FrameIndex;
            // A zero or negative WaitingTime falls back to 2000 ms. For example, 500 waits 500 ms
            // and -1 waits 2000 ms.
            System.Threading.Thread.Sleep(WaitingTime > 0 ? WaitingTime : 2000);
            sWFToImageObjectClass.Execute_GetImage();
            sWFToImageObjectClass.Execute_End();
            int index = ImageFile.LastIndexOf('\\');
            if (index > 0)
            {
                string str = ImageFile.Substring(0, index);
                if (!System.IO.Directory.Exists(str))
                    System.IO.Directory.CreateDirectory(str);
            }
            sWFToImageObjectClass.SaveToFile(ImageFile);
        }
    }
}
