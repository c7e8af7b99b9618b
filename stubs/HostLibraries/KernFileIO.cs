// Stands in for the host program's library KernFileIO: a page file, written and read line by line.
using System.Collections.Generic;
using System.IO;

namespace KernFileIO
{
    public class KernFileIO
    {
        private readonly string m_path;
        private Queue<string> m_lines;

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
            if (m_lines == null) m_lines = new Queue<string>(File.ReadAllLines(m_path));
            line = m_lines.Count > 0 ? m_lines.Dequeue() : null;
        }
    }
}
