/*
 * Builds Lucene documents and adds them to an IndexWriter supplied by the caller, either by
 * walking files on disk or from a record id and its text. The class is abstract and has only
 * static members, so it is used without instances, and the caller opens and closes the writer.
 */
namespace SolraDex.UnStructured.Interface
{
    using System;
    using System.IO;
    using System.Text;
    using Lucene.Net.Analysis;
    using Lucene.Net.Analysis.Standard;
    using Lucene.Net.Documents;
    using Lucene.Net.Index;
    using Lucene.Net.QueryParsers;
    using Lucene.Net.Search;

    abstract class IndexBuilder
    {
        /// <summary>
        /// Recurses because GetFileSystemEntries returns both files and subfolders, and each file
        /// becomes one document. Only FileNotFoundException is swallowed; other errors propagate.
        /// </summary>
        public static void IndexDocs(IndexWriter writer, FileInfo file)
        {
            if (Directory.Exists(file.FullName))
            {
                string[] files = Directory.GetFileSystemEntries(file.FullName);
                if (files != null)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        IndexDocs(writer, new FileInfo(files[i]));
                    }
                }
            }
            else
            {
                try
                {
                    writer.AddDocument(IndexBuilder.Document(file));
                }
                catch (FileNotFoundException)
                {
                    // at least on windows, some temporary files raise this exception with an "access denied" message
                    // checking if the file can be read doesnt help
                }
            }
        }

        public static void IndexHTML(IndexWriter writer, string recordid, string text)
        {
            Document document = IndexBuilder.AddHtmlDocument(recordid, text);
            writer.AddDocument( document);
        }

        public static Document AddHtmlDocument(string recordid, string text)
        {
            Document document = new Document();
            // The text is indexed but not stored, so hits can return recordid and time but not the
            // text.
            document.Add(Field.UnStored("text", text));
            document.Add(Field.Keyword("recordid", recordid));
            DateTime time;
            time = DateTime.Now;
            document.Add(Field.Keyword("time", time));            
            return document;        
        }

        public static Document Document(FileInfo f)
        {
            Document doc = new Document();
            doc.Add(Field.Text("path", f.FullName));
            // Subtracting the ticks at 1970-01-01 and dividing by 10,000 gives milliseconds since
            // then, so a write one second later gives 10,000,000 ticks and 1000. LastWriteTime is
            // local time.
            doc.Add(Field.Keyword("modified", DateField.TimeToString((f.LastWriteTime.Ticks - 621355968000000000L) / 10000L)));

            FileStream fis = new FileStream(f.FullName, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(new StreamReader(fis, Encoding.Default).BaseStream, new StreamReader(fis, Encoding.Default).CurrentEncoding);
            // A reader-valued field is tokenized and indexed but not stored.
            doc.Add(Field.Text("contents", sr));
            return doc;
        }
    }
}
