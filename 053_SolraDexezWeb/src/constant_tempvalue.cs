/*
 * Holds path settings as instance fields. Most are built from the current request's physical
 * application path, so creating one needs HttpContext.Current; PDAOutputPath and LogPath get the
 * same value.
 */
using System.Web;

namespace SolraDex.ezWeb
{
    public class constant_tempvalue
    {
        public string templatepath = "";
        public string zhaopian_path = "/照片";
        public string PDAOutputPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\TempFile\\pda";
        public string LogPath = HttpContext.Current.Request.PhysicalApplicationPath + "\\TempFile\\pda";
        public string GBRM_MeetBackUp = HttpContext.Current.Request.PhysicalApplicationPath + "\\GBRM_MeetBackUp\\";
        public string GBRM_PPTPATH = HttpContext.Current.Request.PhysicalApplicationPath + "\\GBRM_PPTFiles\\";
    }
}
