/*
 * Holds an optional converter object and asks it to capture an image only when one is assigned.
 */
using SWFToImage;

namespace SolraDex.Public.FusionChart2Img
{
    public class Execute_GetImage
    {
        public SWFToImageObjectClass flash;

        public void GetImage()
        {
            if (flash != null)
                flash.Execute_GetImage();
        }
    }
}
