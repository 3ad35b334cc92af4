/*
 * Panel holding one column of editor rows: AddRow parents each non-null RowEdit to it, docks the
 * row to the top, brings it to the front and focuses it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Common
{
    public class RowPage : Panel
    {
        public List<RowEdit> Rows;
  

        int _Count;

        public int NeedHeight;


        public RowPage()
        {
            Rows = new List<RowEdit>();
            AutoSize = true;
        }


        public void AddRow(RowEdit RE)
        {
            if (RE != null)
            {
                RE.Parent = this;
                RE.BringToFront();
                RE.Dock = DockStyle.Top;
                RE.Focus();
            }
        }

    }
}
