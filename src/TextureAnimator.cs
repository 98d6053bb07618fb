/*
 * Shows one cell of a sprite sheet on a renderer by scaling and offsetting its material's main
 * texture to that cell. Frames are numbered as in TextureMapper, from the top-left cell.
 */
using UnityEngine;

public class TextureAnimator {
    private TextureMapper mapper;
    private Renderer target;

    public TextureAnimator(int columns, int rows, Renderer r) {
        mapper = new TextureMapper(columns, rows);
        target = r;
    }

    public void SetFrame(int frame) {
        Rect cell = mapper.GetRect(frame % (mapper.horizontalCount * mapper.verticalCount));
        // The renderer's own material, so other objects sharing the sheet keep their frame.
        Material m = target.material;
        m.mainTextureScale = new Vector2(cell.width, cell.height);
        m.mainTextureOffset = new Vector2(cell.x, cell.y);
    }
}
