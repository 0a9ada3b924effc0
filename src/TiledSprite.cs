/*
 * Fills a grid of tilePrefab copies, parented to this object, when the object is enabled and
 * destroys them when it is disabled; Redraw rebuilds the grid on demand. The grid is centred on
 * the world origin and sized from the main camera unless columns and rows are set.
 */
using UnityEngine;
using System.Collections.Generic;

public class TiledSprite : MonoBehaviour {

    public int columns;
    public int rows;

    [SerializeField]
    public GameObject tilePrefab;

    public List<GameObject> objects;

    void OnEnable() {
        DrawNewTiles();
    }

    public void Redraw() {
        DestroyTiles();
        DrawNewTiles();
    }

    private void DrawNewTiles() {

        if (tilePrefab.GetComponent<Renderer>() == null) {
            Debug.LogError("There is no renderer available to fill background.");
            return;
        }

        objects = new List<GameObject>();

        SpriteRenderer tileSprite = tilePrefab.GetComponent<SpriteRenderer>();

        if (tileSprite == null) {
            return;
        }

        Vector2 size = tileSprite.bounds.size;
        Camera cam = Camera.main;

        // Zero means the grid is sized to the camera: half the view width divided by the tile
        // width. For example, aspect 1.5, orthographic size 5 and tile width 2 give ceil(3.75) =
        // 4, so columns run from -4 to 3; the result is kept for later redraws.
        if (columns == 0) {
            columns = Mathf.CeilToInt((cam.aspect * cam.orthographicSize) / size.x);
        }
        if (rows == 0) {
            rows = Mathf.CeilToInt(cam.orthographicSize / size.y);
        }

        for (int column = -columns; column < columns; column++) {
            for (int row = -rows; row < rows; row++) {
                Vector2 spawnLocation = new Vector2(
                    column * size.x + (size.x / 2),
                    row * size.y + (size.y / 2));

                var spawnedObject = Instantiate(tilePrefab, spawnLocation, Quaternion.identity) as GameObject;
                spawnedObject.transform.parent = gameObject.transform;
                objects.Add(spawnedObject);
            }
        }
    }

    private void DestroyTiles() {
        foreach (GameObject obj in objects) {
            Destroy(obj);
        }
    }

    void OnDisable() {
        DestroyTiles();
    }

    void Start() {

    }
}
