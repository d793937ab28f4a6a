// Stand-in for iMsgServer2015, the server-side message object of an online Word-editing plug-in
// (third party, not on NuGet/Debian). Only what 069 iWebOffice/OfficeServer2015 calls.
// Its own plain exchange: the request's form fields are the message fields (OPTION, USERNAME,
// RECORDID, FILENAME, ...), the request's first posted file is the file body; Send answers with the
// loaded file's bytes, or with the outgoing text fields as a JSON object (send type "JSON").
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

public class iMsgServer2015
{
    private readonly Dictionary<string, string> inFields = new Dictionary<string, string>();
    private readonly Dictionary<string, string> outFields = new Dictionary<string, string>();
    private byte[] inFile;
    private byte[] outFile;
    private string sendType = "";

    public void setSendType(string type) { sendType = type ?? ""; }

    public void Load(HttpRequest request)
    {
        foreach (string key in request.Form)
            if (key != null) inFields[key] = request.Form[key];
        if (request.Files.Count > 0)
        {
            HttpPostedFile f = request.Files[0];
            inFile = new byte[f.ContentLength];
            f.InputStream.Read(inFile, 0, inFile.Length);
        }
    }

    public string GetMsgByName(string name)
    {
        string v;
        return inFields.TryGetValue(name, out v) ? v : "";
    }

    public void MsgTextClear() { outFields.Clear(); }

    /// <summary>Takes the file as the answer's body; false when it does not exist.</summary>
    public bool MsgFileLoad(string path)
    {
        if (!File.Exists(path)) return false;
        outFile = File.ReadAllBytes(path);
        return true;
    }

    /// <summary>Writes the posted file body to the path (its folder is made); false without one.</summary>
    public bool MsgFileSave(string path)
    {
        if (inFile == null) return false;
        string dir = Path.GetDirectoryName(path);
        if (dir != "") Directory.CreateDirectory(dir);
        File.WriteAllBytes(path, inFile);
        return true;
    }

    public void Send(HttpResponse response)
    {
        response.Clear();
        if (outFile != null)
        {
            response.ContentType = "application/octet-stream";
            response.BinaryWrite(outFile);
            return;
        }
        StringBuilder sb = new StringBuilder("{");
        foreach (KeyValuePair<string, string> p in outFields)
            sb.Append(sb.Length > 1 ? "," : "").Append('"').Append(HttpUtility.JavaScriptStringEncode(p.Key))
              .Append("\":\"").Append(HttpUtility.JavaScriptStringEncode(p.Value)).Append('"');
        response.ContentType = sendType == "JSON" ? "application/json" : "text/plain";
        response.Write(sb.Append('}').ToString());
    }
}
