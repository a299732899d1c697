/*
 * Scroll view delegate with no overrides; every callback keeps its default behavior.
 */
using UIKit;
using CoreGraphics;

namespace Shell.Classes
{
    public class CustomUIScrollViewDelegate : UIScrollViewDelegate
    {
    }
}
