/*
 * Property grid whose Tab key moves the selection forward through rows. On a Tab key-down with a
 * row selected, it first tries the next row under the same parent, then the first row of the next
 * category. Only when neither exists does the message reach the base handling. A handled Tab
 * returns true, so the key is consumed.
 */
using System;
using System.Windows.Forms;

namespace JaldeMex.ETL.AdminGUI
{
    public class SegmentPropertyGrid : PropertyGrid
    {
        private const int WM_KEYDOWN = 0x100;
        private const int VK_TAB = 9;

        protected override bool ProcessKeyPreview(ref Message m)
        {
            // For key messages WParam carries the virtual-key code; it is read before Msg is
            // checked but only used once Msg is WM_KEYDOWN.
            int keyCode = m.WParam.ToInt32();

            if (m.Msg == WM_KEYDOWN && keyCode == VK_TAB && this.SelectedGridItem != null)
            {
                if (SelectNextRow())
                {
                    return true;
                }

                if (SelectNextGroup())
                {
                    return true;
                }
            }

            return base.ProcessKeyPreview(ref m);
        }

        private bool SelectNextRow()
        {
            bool result = false;

            GridItem selectedGridItem = this.SelectedGridItem;
            GridItem selectedGridItemParent = selectedGridItem.Parent;

            int itemIndex = 0;
            // Linear search for the selected item among its siblings. If it is not found,
            // itemIndex ends at Count and the step below selects nothing.
            for (; itemIndex < selectedGridItemParent.GridItems.Count; itemIndex++)
            {
                if (selectedGridItemParent.GridItems[itemIndex] == selectedGridItem)
                {
                    break;
                }
            }

            // Select the next row
            itemIndex += 1;
            if (itemIndex < selectedGridItemParent.GridItems.Count)
            {
                selectedGridItemParent.GridItems[itemIndex].Select();
                result = true;
            }

            return result;
        }

        private bool SelectNextGroup()
        {
            GridItem selectedGridItem = this.SelectedGridItem;
            GridItem selectedGridItemParent = selectedGridItem.Parent;

            // Group hopping applies only when the parent is not the root. Example: on the last row
            // of the second of three categories, row 0 of the third is selected. An empty next
            // category returns false rather than skipping further.
            if (selectedGridItemParent.GridItemType != GridItemType.Root)
            {
                GridItem rootParent = selectedGridItem.Parent.Parent;

                int groupIndex = 0;
                for (; groupIndex < rootParent.GridItems.Count; groupIndex++)
                {
                    if (rootParent.GridItems[groupIndex] == selectedGridItemParent)
                    {
                        break;
                    }
                }

                // Select the first row in the next group
                groupIndex += 1;
                if (groupIndex < rootParent.GridItems.Count)
                {
                    if (rootParent.GridItems[groupIndex].GridItems.Count > 0)
                    {
                        rootParent.GridItems[groupIndex].GridItems[0].Select();
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
