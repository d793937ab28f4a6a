using System;
using System.IO;
using System.Text;
using Xunit;

namespace FormDesign.Tests
{
    /// <summary>Form design (024): the result pages of saving a form template and uploading a photo say what was
    /// stored: a template without a name is said to be stored as the nameless file, a photo whose size could not
    /// be read is said to be stored unchecked, with the reason.</summary>
    public class FormTemplateAndPhotoSaveResultPagesTests
    {
        [Fact]
        public void FormTemplatePageSaysWhenNoNameWasGiven()
        {
            string dir = Path.Combine(Site.Web, "modules", "formdesign", "Template"), name = "fd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string nameless = Path.Combine(dir, ".htm");
            byte[] was = File.Exists(nameless) ? File.ReadAllBytes(nameless) : null;
            try
            {
                string page = Site.Post("/formdesign/SaveForm.do", "FormName", "", "FormContent", "<p>x</p>");
                Assert.Contains("没有填写表单名称", page);
                Assert.DoesNotContain("已保存", page);
                Assert.Equal("<p>x</p>", File.ReadAllText(nameless));
                Assert.Contains("表单模板已保存：" + name, Site.Post("/formdesign/SaveForm.do", "FormName", name, "FormContent", "<p>x</p>"));
                Assert.True(File.Exists(Path.Combine(dir, name + ".htm")));
            }
            finally
            {
                if (was == null) File.Delete(nameless); else File.WriteAllBytes(nameless, was);
                File.Delete(Path.Combine(dir, name + ".htm"));
            }
        }

        [Fact]
        public void PhotoPageGivesTheReasonWhenThePictureCouldNotBeRead()
        {
            string name = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            string file = Path.Combine(Site.Web, "照片", name + ".jpg");
            try
            {
                string page = Site.Upload("/formdesign/UploadPicAction.do", "Photo", "p.jpg", Encoding.ASCII.GetBytes("not a picture"), "FileName", name);
                Assert.Contains("照片已保存为 " + name + ".jpg", page);
                Assert.Contains("读不出这张图片的宽高，没有核对宽高比：", page);
            }
            finally { File.Delete(file); }
        }
    }
}
