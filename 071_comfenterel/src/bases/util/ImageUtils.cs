/*
 * Converts between an Image and its encoded bytes through an in-memory MemoryStream, saving in the
 * requested format or loading from the given bytes.
 */
namespace com.fenterel.bases.util
{
	using System.IO;
	using System.Drawing;
	using System.Drawing.Imaging;
	
	public class ImageUtils
	{
        public static byte[] imageToBytes(Image image, ImageFormat format)
        {
			MemoryStream myMemoryStream  =  new MemoryStream();
			image.Save(myMemoryStream,format);
			return myMemoryStream.ToArray();
		}
		
        public static Image bytesToImage(byte[] b)
        {
			MemoryStream ms = new MemoryStream();
			ms.Write(b,0,b.Length);
			
            return Image.FromStream(ms,true);
		}
	}
}
