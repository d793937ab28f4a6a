using System.IO;
using System.Web;

/// <summary>
/// This class is the content that is passed between all the tags.  By using a wrapper class everything uses
/// this same Content object (Writer).
/// </summary>
public class WCBodyContent
{
    private TextWriter writer;
    /// <summary>
    /// The writer given here is used until ClearContent or the Writer setter replaces it.
    /// </summary>
    public WCBodyContent(TextWriter writer)
    {
        this.writer = writer;
    }
    /// <summary>
    /// Contains the iner body content that is currently being constructed.  Everything must use this variable to write
    /// out since it is assumed that this variable is being passed between all aspects of the tag library.
    /// </summary>
    /// <example>
    /// Writer.WriteLine("Hello world");
    /// </example>
    public TextWriter Writer
    {
        get { return writer; }
        set { writer = value; }
    }

    /// <summary>
    /// The reader is a StreamReader with the passed in string.  This is mostly there to tranfer the information
    /// created previously by a writer into a reader
    /// </summary>
    public StreamReader Reader
    {
        get
        {
            // The text is copied into a fresh MemoryStream so the caller reads a snapshot; later
            // writes to Writer do not reach it.
            StreamWriter sw = new StreamWriter(new MemoryStream());
            sw.Write(GetString());
            sw.Flush();
            // Rewind after flushing, otherwise the reader would start at the end and return
            // nothing.
            sw.BaseStream.Position = 0;
            return new StreamReader(sw.BaseStream);
        }
    }
    /// <summary>
    /// Writes, a character into the current Writer
    /// </summary>
    public virtual void Write(char p)
    {
        writer.Write(p);
    }
    /// <summary>
    /// Write the specified object to the writer
    /// </summary>
    public virtual void Write(object p)
    {
        writer.Write(p);
    }
    public virtual void Write(string p)
    {
        writer.Write(p);
    }
    /// <summary>
    /// Write the specified object to the writer
    /// </summary>
    public virtual void Write(bool p)
    {
        writer.Write(p);
    }
    /// <summary>
    /// Write the specified object to the writer
    /// </summary>
    public virtual void Write(char[] p)
    {
        writer.Write(p);
    }
    /// <summary>
    /// Write the specified object to the writer
    /// </summary>
    public virtual void Write(decimal p)
    {
        writer.Write(p);
    }
    /// <summary>
    /// Write the specified object to the writer
    /// </summary>
    public virtual void Write(double p)
    {
        writer.Write(p);
    }
    /// <summary>
    /// Write the specified object to the writer
    /// </summary>
    public virtual void Write(int p)
    {
        writer.Write(p);
    }
    /// <summary>
    /// Write the specified object to the writer
    /// </summary>
    public virtual void Write(long p)
    {
        writer.Write(p);
    }
    /// <summary>
    /// Write the specified object to the writer
    /// </summary>
    public virtual void Write(float p)
    {
        writer.Write(p);
    }
    /// <summary>
    /// Clears out the contents inside of the current writer.
    /// </summary>
    public void ClearContent()
    {
        // just to use the try
        try
        {
           // Swaps in a new StringWriter rather than emptying the old one, so any writer passed to
           // the constructor is dropped from here on and GetString returns text written after the
           // clear only.
           writer = new StringWriter();
        }
        catch { }
    }
    /// <summary>
    /// Returns a string with the current content type that was written out.  This can be a size limitation depending
    /// upon the amount of information written out.  It is best to use this for smaller chunks of data that can be stored
    /// in memory.
    /// </summary>
    public string GetString()
    {
        // Relies on the writer's ToString; a StringWriter gives its buffered text, while another
        // TextWriter may give only its type name.
        return writer.ToString();
    }
    /// <summary>
    /// This method writes the contents of writer to the specified HttpResponse output.  The whole content is
    /// written at once as a single string.
    /// </summary>
    public void WriteContent(HttpResponse writeTo)
    {
        // Builds the whole content as one string before sending, so memory use grows with the size
        // of the output.
        writeTo.Write(writer.ToString());
    }

}
