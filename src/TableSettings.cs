/*
 * Holds table layout data for an element: column and row boundaries as fractions, mapped to pixel
 * rectangles inside a container rect, plus per-cell GUIStyles blended from column and row
 * TableStyle lists. UpdateArrays must run after columns or rows change. It rebuilds any boundary
 * list whose size no longer matches, with equal spacing, and refreshes styleBlend, which GetSyle
 * indexes directly. Cell, row and column rects are then inset by fixed pixel amounts to leave
 * gaps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableStyle
{
    public Texture2D background;
    public Font font;
    public int fontSize;
    /// <summary>
    /// Alpha 0 makes this color add nothing to the weighted color merge in BlendStyles.
    /// </summary>
    public Color textColor = new Color(1, 1, 1, 0);
    public TextAnchor textAlignment = TextAnchor.MiddleLeft;
    public Vector2 contentOffset = Vector2.zero;

    /// <summary>
    /// Shared instance used for a cell when the matching column or row style list is empty.
    /// </summary>
    public static TableStyle defaultStyle = new TableStyle();
}

[Serializable]
public class StyleArray
{
    /// <summary>
    /// Indexable wrapper over a GUIStyle array; styleBlend holds one of these per column, indexed
    /// by row.
    /// </summary>
    public GUIStyle[] array = new GUIStyle[0];

    public GUIStyle this[int idx]
    {
        get
        {
            return array[idx];
        }
        set
        {
            array[idx] = value;
        }
    }

    public int Length
    {
        get
        {
            return array.Length;
        }
    }

    public StyleArray(int size)
    {
        array = new GUIStyle[size];
    }
}

[Serializable]
public class TableSettings
{

    public int columns = 1;
    public int rows = 1;

    /// <summary>
    /// Boundaries as fractions of the container. After UpdateArrays there are columns+1 of them
    /// (rowHeights has rows+1), and cell i spans entries i and i+1.
    /// </summary>
    public List<float> columnWidths = new List<float>(new float[] { 0, 1 });
    public List<float> rowHeights = new List<float>(new float[] { 0, 1 });

    /// <summary>
    /// Total pixels removed from row and column strips, half on each side; shrinkCellPixels does
    /// the same for single cells.
    /// </summary>
    public Vector2 shrinkRowPixels = Vector2.zero;
    public Vector2 shrinkCellPixels = Vector2.zero;

    public List<TableStyle> columnStyles = new List<TableStyle>();
    public List<TableStyle> rowStyles = new List<TableStyle>();

    public StyleWrap rowStyleWrapping = StyleWrap.repeat;
    public StyleWrap columnStyleWrapping;

    [HideInInspector] //Not useful for UIEditor
    public StyleArray[] styleBlend;


    /// <summary>
    /// Returns count points from 0 in steps of 1/(count-1), so count 4 gives 0, 1/3, 2/3, 1. Count
    /// 0 gives an empty list.
    /// </summary>
    private List<float> GetEqualDistribution(int count)
    {
        List<float> ret = new List<float>(Mathf.Max(2, count));
        float pos = 0;
        for (int i = 0; i < count; ++i)
        {
            ret.Add(pos);
            pos = pos + 1.0f / (count - 1);
        }
        return ret;
    }

    //NOTE internal for now
    public void UpdateArrays()
    {
        // Targets are one more than the counts, e.g. columns 3 gives target0 4. Negative counts
        // are held at 0.
        int target0 = Mathf.Max(0, columns + 1);
        int target1 = Mathf.Max(0, rows + 1);

        if (columnWidths.Count != target0)
        {
            columnWidths = GetEqualDistribution(target0);
        }

        if (rowHeights.Count != target1)
        {
            rowHeights = GetEqualDistribution(target1);
        }

        // A blend grid is built only with at least one column and one row.
        if (target0 > 1 && target1 > 1)
        {
            MakeBlend(target0 - 1, target1 - 1);
        }
    }

    /// <summary>
    /// Clamp holds pos in range, while repeat wraps it by modulo. With max 3, pos 4 gives 2 under
    /// clamp and 1 under repeat. Negative positions give 0 either way.
    /// </summary>
    private int Wrap(int pos, int max, StyleWrap wrap)
    {
        if (wrap == StyleWrap.clamp)
        {
            return Mathf.Clamp(pos, 0, max - 1);
        }
        else
        {
            return Mathf.Max(0, pos) % max;
        }
    }
    //private Internal API below:

    private void BlendStyles(int col, int row)
    {
        // Figure out which styles to blend

        int idxColStyle = 0;
        // Both indices stay 0 for empty lists, and the 0 < Count checks below then fail, so
        // defaultStyle is used.
        int idxRowStyle = 0;

        if (columnStyles.Count > 0)
        {
            idxColStyle = Wrap(col, columnStyles.Count, columnStyleWrapping);
        }
        if (rowStyles.Count > 0)
        {
            idxRowStyle = Wrap(row, rowStyles.Count, rowStyleWrapping);
        }

        TableStyle colS = TableStyle.defaultStyle, rowS = TableStyle.defaultStyle;
        if (idxColStyle < columnStyles.Count)
        {
            colS = columnStyles[idxColStyle];
        }
        if (idxRowStyle < rowStyles.Count)
        {
            rowS = rowStyles[idxRowStyle];
        }

        // For font, size and background, the column style's value wins; the row's value is used
        // only when the column's is null or 0, otherwise the old value stays. Alignment always
        // comes from the column.
        styleBlend[col][row].wordWrap = true;

        // Font combine
        if (colS.font != null)
        {
            styleBlend[col][row].font = colS.font;
        }
        else if (rowS.font != null) // 2nd choice
        {
            styleBlend[col][row].font = rowS.font;
        }

        // Font size combine
        if (colS.fontSize != 0)
        {
            styleBlend[col][row].fontSize = colS.fontSize;
        }
        else if (rowS.fontSize != 0)
        {
            styleBlend[col][row].fontSize = rowS.fontSize;
        }

        // Background image
        if (colS.background != null)
        {
            styleBlend[col][row].normal.background = colS.background;
        }
        else if (rowS.background != null)
        {
            styleBlend[col][row].normal.background = rowS.background;
        }


        // Merge alignment: For NOW leftmost takes precedence
        styleBlend[col][row].alignment = colS.textAlignment;

        // Merge colors
        Color ss = (colS.textColor * colS.textColor.a + rowS.textColor * rowS.textColor.a);
        // RGB is the sum of each color scaled by its own alpha, without normalizing, and alpha is
        // the larger of the two. A white column at alpha 1 and a red row at alpha 0.5 give RGB
        // (1.5, 1, 1) with alpha 1.
        ss.a = Mathf.Max(colS.textColor.a, rowS.textColor.a);
        styleBlend[col][row].normal.textColor = ss;

        // Offset blending
        styleBlend[col][row].contentOffset = (colS.contentOffset + rowS.contentOffset) / 2.0f;
    }

    /// <summary>
    /// Reallocates the grid only when its column or row count differs, discarding the earlier
    /// GUIStyle objects. It then re-blends every cell, so style edits are picked up on every call.
    /// </summary>
    private void MakeBlend(int col, int row)
    {
        // Just create one if not exists
        if (styleBlend == null || col != styleBlend.Length || (styleBlend.Length > 0 && row != styleBlend[0].Length))
        {
            styleBlend = new StyleArray[Mathf.Max(1, col)];
            for (int i = 0; i < col; ++i)
            {
                styleBlend[i] = new StyleArray(Mathf.Max(1, row));
                for (int j = 0; j < row; ++j)
                {
                    styleBlend[i][j] = new GUIStyle();
                }
            }
        }


        for (int i = 0; i < col; ++i)
        {
            for (int j = 0; j < row; ++j)
            {
                BlendStyles(i, j);
            }
        }

    }

    /// <summary>
    /// Maps the cell's two corner fractions through Aspect.TransformFromRect, then insets by half
    /// of shrinkCellPixels on each side. Corners mapped to x 50 and 100 with shrink 10 give x 55
    /// and width 40.
    /// </summary>
    public Rect GetRect(Rect container, int column, int row)
    {
        column = Mathf.Clamp(column, 0, columnWidths.Count - 1);
        row = Mathf.Clamp(row, 0, rowHeights.Count - 1);

        Vector2 rc0 = Aspect.TransformFromRect(new Vector2(columnWidths[column], rowHeights[row]), container);
        Vector2 rc1 = Aspect.TransformFromRect(new Vector2(columnWidths[column + 1], rowHeights[row + 1]), container);

        return new Rect(rc0.x + shrinkCellPixels.x / 2.0f, rc0.y + shrinkCellPixels.y / 2.0f, rc1.x - rc0.x - shrinkCellPixels.x, rc1.y - rc0.y - shrinkCellPixels.y);
    }

    /// <summary>
    /// Full-height strip of one column (fractions 0 to 1 vertically), inset by shrinkRowPixels.
    /// </summary>
    public Rect GetRectColumn(Rect container, int column)
    {
        column = Mathf.Clamp(column, 0, columnWidths.Count - 1);

        Vector2 rc0 = Aspect.TransformFromRect(new Vector2(columnWidths[column], 0), container);
        Vector2 rc1 = Aspect.TransformFromRect(new Vector2(columnWidths[column + 1], 1), container);

        return new Rect(rc0.x + shrinkRowPixels.x / 2.0f, rc0.y + shrinkRowPixels.y / 2.0f, rc1.x - rc0.x - shrinkRowPixels.x, rc1.y - rc0.y - shrinkRowPixels.y);
    }

    /// <summary>
    /// Full-width strip of one row, inset by shrinkRowPixels like the column strip.
    /// </summary>
    public Rect GetRectRow(Rect container, int row)
    {
        row = Mathf.Clamp(row, 0, rowHeights.Count - 1);

        Vector2 rc0 = Aspect.TransformFromRect(new Vector2(0, rowHeights[row]), container);
        Vector2 rc1 = Aspect.TransformFromRect(new Vector2(1, rowHeights[row + 1]), container);

        return new Rect(rc0.x + shrinkRowPixels.x / 2.0f, rc0.y + shrinkRowPixels.y / 2.0f, rc1.x - rc0.x - shrinkRowPixels.x, rc1.y - rc0.y - shrinkRowPixels.y);
    }

    /// <summary>
    /// Indexed column first, then row, with no clamping or wrapping.
    /// </summary>
    public GUIStyle GetSyle(int column, int row)
    {
        return styleBlend[column][row];
    }
}
