/*
 * Maps frame numbers of a sprite sheet to texture rectangles in 0..1 UV units. Frames run along
 * each row from left to right, and rows from the top of the sheet down; UV y grows upwards, so
 * frame 0 is the top-left cell. Example: a 4x2 sheet gives frame 5 the rect (0.25, 0, 0.25, 0.5).
 */
using UnityEngine;

public class TextureMapper {
    private int columns;
    private int rows;

    public TextureMapper(int columns, int rows) {
        this.columns = columns;
        this.rows = rows;
    }

    public int horizontalCount { get { return columns; } }
    public int verticalCount { get { return rows; } }

    public Rect GetRect(int frame) {
        int column = frame % columns;
        int row = frame / columns;
        float w = 1f / columns;
        float h = 1f / rows;
        return new Rect(column * w, 1f - (row + 1) * h, w, h);
    }
}
