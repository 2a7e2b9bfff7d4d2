/*
 * Public enum of text alignments: left, right or center.
 */
namespace TextUtils {
    public enum TextAlignments { Left, Right, Center }
}
