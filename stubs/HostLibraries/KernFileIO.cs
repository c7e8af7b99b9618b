// Stands in for the host program's library KernFileIO: a page file, written and read line by line.
using System.IO;

namespace KernFileIO
{
    public class KernFileIO
    {
        private readonly string m_path;
        private StreamReader m_reader;

        public KernFileIO(string path)
        {
            m_path = path;
        }

        public void WriteString(string text)
        {
            File.AppendAllText(m_path, text + "\n");
        }

        public void LoadStringReadLine(ref string line)
        {
            if (m_reader == null) m_reader = new StreamReader(m_path);
            line = m_reader.ReadLine();
        }

        public void Close()
        {
            if (m_reader != null) m_reader.Dispose();
        }
    }
}
