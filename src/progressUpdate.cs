/*
 * Pairs a file name with an integer index as a plain value-type record.
 */
using System.Windows.Forms;

namespace ADNCutter
{
    internal struct progressUpdate
    {
        public string FileName;

        public int fileIndex;
    }


}
