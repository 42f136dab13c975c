/*
 * Keeps one Battleships grid as a MonoBehaviour: ten ship records, a flag for each of the
 * boardSize×boardSize cells that has been shot, and the scene objects that draw them. Init sets
 * the role. The player's board starts in edit mode with the default fleet, where DownExt, DragExt
 * and UpExt drag ships, turn them with a tap or RandomizePositions lays them out, with badly
 * placed ships tinted. The enemy board instead turns a press and release on a cell into a shot
 * through the window. All geometry goes through one local space where the board spans -0.5..0.5 on
 * x and y and board row 0 is at the top. SetClick records shots, spawns hit or miss markers and
 * swaps sunk ships to their sunk prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class BattleshipsBoard : MonoBehaviour
{
    /// <summary>
    /// Template line objects that FillLines clones for the grid; linePrefab is used on the player's
    /// board and linePrefabEnemy on the enemy board.
    /// </summary>
    public GameObject linePrefab;
    public GameObject linePrefabPC;
    public GameObject linePrefabEnemy;
    public GameObject linePrefabEnemyPC;

    /// <summary>
    /// Ship templates are hidden in Awake and only cloned; the plain variants are tinted by
    /// UpdateShipBadPos and the sunk variants replace a ship once all its cells are shot.
    /// </summary>
    public GameObject mast4Prefab;
    public GameObject mast4SunkPrefab;
    public GameObject mast3Prefab;
    public GameObject mast3SunkPrefab;
    public GameObject mast2Prefab;
    public GameObject mast2SunkPrefab;
    public GameObject mast1Prefab;
    public GameObject mast1SunkPrefab;
    /// <summary>
    /// Tint applied to a ship whose cells touch another ship.
    /// </summary>
    public Color mastBadPosColor;

    public GameObject hitPrefab;
    public GameObject missPrefab;

    public TextMesh[] letters;
    public TextMesh[] digits;

    /// <summary>
    /// Base colours read from the plain ship templates in Awake, restored when a ship's placement
    /// becomes valid again.
    /// </summary>
    Color mast4Color;
    Color mast3Color;
    Color mast2Color;
    Color mast1Color;

    /// <summary>
    /// Original label scales, cached so Switch1BoardMode can rescale from them instead of
    /// compounding earlier changes.
    /// </summary>
    Vector3 lettersNormalScale;
    Vector3 digitsNormalScale;

    BattleshipsWindow window;

    /// <summary>
    /// Cell count per side; boardSizeF holds the same value as a float so divisions stay
    /// fractional.
    /// </summary>
    [NonSerialized] public static int boardSize = 10;
    [NonSerialized] public static float boardSizeF = 10f;

    /// <summary>
    /// Column labels are taken one character per letter slot from these strings when the language
    /// is RU or UA.
    /// </summary>
    [NonSerialized] public static string russianAlphabet = "АБВГДЕЖЗИКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ";
    [NonSerialized] public static string ukrainianAlphabet = "АБВГДЕЖЗИІЙКЛМНОПРСТУФХЦЧШЩЬЮЯ";

    /// <summary>
    /// Fleet records; x and y give the head cell, the other cells follow in the ship's direction.
    /// </summary>
    BShipInfo[] ships;
    bool isPlayerBoard = true;
    /// <summary>
    /// Shot flags indexed as x + y * boardSize.
    /// </summary>
    bool[] clicks;
    /// <summary>
    /// Slots of the enemy fleet already shown as sunk in the window's sunk-ship lists.
    /// </summary>
    bool[] sunkEnemyShips;

    List<GameObject> clicksObjects = new List<GameObject>();

    bool isEditMode;

    /// <summary>
    /// Ship currently grabbed in edit mode; editingShipOffset keeps the grab point relative to the
    /// ship object so dragging does not snap it to the pointer.
    /// </summary>
    BShipInfo editingShip;
    Vector3 editingShipOffset;
    bool wasEditDragging;

    /// <summary>
    /// Cell under the press on the enemy board; UpExt fires only if it was inside the board.
    /// </summary>
    Vector2Int clickBoardPos;

    /// <summary>
    /// Sets up the board role: the player's board is editable and gets the default fleet with scene
    /// objects, the enemy board starts with an empty ship array, so no cell counts as a hit until
    /// FillShips or ReadShipsFromString fills it.
    /// </summary>
    public virtual void Init(BattleshipsWindow _window, bool p)
    {
        window = _window;
        isPlayerBoard = p;

        if (isPlayerBoard) isEditMode = true;
        if (isPlayerBoard)
            FillShips(true);
        else
        {
            ships = new BShipInfo[0];
        }

        // For the player's board FillShips has already sized this array; here it is rebuilt to
        // match the current ships array.
        sunkEnemyShips = new bool[ships.Length]; // it's same length

        clicks = new bool[boardSize * boardSize];

        FillLines();
    }

    public virtual bool IsInEditMode()
    {
        return isEditMode;
    }

    public virtual void FinishEditMode()
    {
        isEditMode = false;
    }

    /// <summary>
    /// Caches label scales and ship colours, then deactivates all templates so only the clones made
    /// later with SetActive(true) are visible.
    /// </summary>
    public virtual void Awake()
    {
        lettersNormalScale = letters[0].gameObject.transform.localScale;
        digitsNormalScale = digits[0].gameObject.transform.localScale;

        mast4Color = mast4Prefab.GetComponent<Renderer>().material.color;
        mast3Color = mast3Prefab.GetComponent<Renderer>().material.color;
        mast2Color = mast2Prefab.GetComponent<Renderer>().material.color;
        mast1Color = mast1Prefab.GetComponent<Renderer>().material.color;

        mast4Prefab.SetActive(false);
        mast4SunkPrefab.SetActive(false);
        mast3Prefab.SetActive(false);
        mast3SunkPrefab.SetActive(false);
        mast2Prefab.SetActive(false);
        mast2SunkPrefab.SetActive(false);
        mast1Prefab.SetActive(false);
        mast1SunkPrefab.SetActive(false);

        hitPrefab.SetActive(false);
        missPrefab.SetActive(false);

        // For RU or UA the column letters are replaced in order; the early return stops
        // relabelling if the alphabet is shorter than the label array, which ends Awake since this
        // is its last step.
        if (Trl.GetLanguage() == "RU" || Trl.GetLanguage() == "UA")
        {
            string alphabet = (Trl.GetLanguage() == "RU") ? russianAlphabet : ukrainianAlphabet;

            for (var q = 0; q < letters.Length; q++)
            {
                if (q >= alphabet.Length) return;
                letters[q].text = alphabet.Substring(q, 1);
            }
        }
    }

    /// <summary>
    /// Scales row and column labels by scale1Mode when on, back to their cached size when off.
    /// </summary>
    public virtual void Switch1BoardMode(bool on, float scale1Mode)
    {
        for (var q = 0; q < letters.Length; q++) letters[q].gameObject.transform.localScale = lettersNormalScale * (on ? scale1Mode : 1f);
        for (var q = 0; q < digits.Length; q++) digits[q].gameObject.transform.localScale = digitsNormalScale * (on ? scale1Mode : 1f);
    }

    public virtual void FillLines()
    {
        GameObject line = (isPlayerBoard) ? linePrefab : linePrefabEnemy;

        int i;
        float diff_3_z;
        float diff_3_len;

        for (var q = 0; q <= boardSize; q++)
        {
            if (q <= boardSize - 2)
            {
                i = q + 1;
                diff_3_z = -0.005f;
                diff_3_len = 0;
            }
            else if (q == boardSize - 1)
            {
                i = 0;
                diff_3_z = -0.01f;
                diff_3_len = 0.0025f;
            }
            else
            {
                i = boardSize;
                diff_3_z = -0.01f;
                diff_3_len = 0.0025f;
            }

            GameObject linec = Instantiate(line, line.transform.position, line.transform.rotation) as GameObject;
            linec.transform.parent = line.transform.parent;
            linec.transform.localScale = line.transform.localScale;

            float ndiff_3_z = linec.transform.localPosition.z + diff_3_z;
            Vector3 vc1 = linec.transform.localPosition;
            vc1.z = ndiff_3_z;
            linec.transform.localPosition = vc1;

            LineRenderer lineRenderer = (LineRenderer)linec.GetComponent(typeof(LineRenderer));
            lineRenderer.SetPosition(0, new Vector3((i - boardSize / 2f) / boardSize, -0.5f - diff_3_len, 0));
            lineRenderer.SetPosition(1, new Vector3((i - boardSize / 2f) / boardSize, 0.5f + diff_3_len, 0));
        }

        for (var q = 0; q <= boardSize; q++)
        {
            if (q <= boardSize - 2)
            {
                i = q + 1;
                diff_3_z = 0;
                diff_3_len = 0;
            }
            else if (q == boardSize - 1)
            {
                i = 0;
                diff_3_z = -0.01f;
                diff_3_len = 0.0025f;
            }
            else
            {
                i = boardSize;
                diff_3_z = -0.01f;
                diff_3_len = 0.0025f;
            }

            GameObject linec = Instantiate(line, line.transform.position, line.transform.rotation) as GameObject;
            linec.transform.parent = line.transform.parent;
            linec.transform.localScale = line.transform.localScale;

            float ndiff_3_z = linec.transform.localPosition.z + diff_3_z;
            Vector3 vc1 = linec.transform.localPosition; vc1.z = ndiff_3_z; linec.transform.localPosition = vc1;

            LineRenderer lineRenderer = (LineRenderer)linec.GetComponent(typeof(LineRenderer));
            lineRenderer.SetPosition(0, new Vector3(-0.5f - diff_3_len, (i - boardSize / 2f) / boardSize, 0));
            lineRenderer.SetPosition(1, new Vector3(0.5f + diff_3_len, (i - boardSize / 2f) / boardSize, 0));
        }

        Destroy(linePrefab);
        Destroy(linePrefabEnemy);
    }

    /// <summary>
    /// Draws the grid as red gizmo lines in the editor while not playing, sized from the
    /// accumulated world scale so the preview matches the play-time grid.
    /// </summary>
    public virtual void OnDrawGizmos()
    {
        if (Application.isPlaying) return;

        Vector3 sc = GetWorldScale();

        Gizmos.color = Color.red;

        for (int i = 0; i <= boardSize; i++)
        {
            // boardSize / 2 is integer division here; with i from 0 to 10 the offsets run from -5
            // to 5 cells, so -0.5 to 0.5 of the scale.
            Gizmos.DrawLine(transform.position + new Vector3((i - boardSize / 2) * sc.x / boardSize, sc.y / 2, 0), transform.position + new Vector3((i - boardSize / 2) * sc.x / boardSize, -sc.y / 2, 0));
            Gizmos.DrawLine(transform.position + new Vector3(sc.x / 2, (i - boardSize / 2) * sc.y / boardSize, 0), transform.position + new Vector3(-sc.x / 2, (i - boardSize / 2) * sc.y / boardSize, 0));
        }
    }

    public static int GetMastsCount(eBShipType type)
    {
        switch (type)
        {
            case eBShipType.mast4: return 4;
            case eBShipType.mast3: return 3;
            case eBShipType.mast2: return 2;
            case eBShipType.mast1: return 1;
        }
        return 0;
    }

    /// <summary>
    /// Z rotation in degrees for the ship object; a ship model pointing up at 0 turns
    /// counter-clockwise for left.
    /// </summary>
    public static float Dir2LocalDirection(eBShipDir dir)
    {
        switch (dir)
        {
            case eBShipDir.up: return 0;
            case eBShipDir.left: return 90;
            case eBShipDir.down: return 180;
            case eBShipDir.right: return 270;
        }
        return 0;
    }

    public static Vector3 Dir2LocalDirectionVector(eBShipDir dir)
    {
        switch (dir)
        {
            case eBShipDir.up: return new Vector3(0, 1, 0);
            case eBShipDir.left: return new Vector3(-1, 0, 0);
            case eBShipDir.down: return new Vector3(0, -1, 0);
            case eBShipDir.right: return new Vector3(1, 0, 0);
        }
        return new Vector3(0, 1, 0);
    }

    /// <summary>
    /// Board rows grow downward while local y grows upward, so up is (0, -1) here but (0, 1) in
    /// Dir2LocalDirectionVector.
    /// </summary>
    public static Vector2Int Dir2BoardDirection(eBShipDir dir)
    {
        switch (dir)
        {
            case eBShipDir.up: return new Vector2Int(0, -1);
            case eBShipDir.left: return new Vector2Int(-1, 0);
            case eBShipDir.down: return new Vector2Int(0, 1);
            case eBShipDir.right: return new Vector2Int(1, 0);
        }
        return new Vector2Int(0, 1);
    }

    // get lossy scale of board in world scale
    public virtual Vector3 GetWorldScale()
    {
        // Multiplies local scales up the parent chain; rotation is not taken into account. Because
        // the board's local space spans one unit, this is also the board's size in world units.
        Vector3 scale = new Vector3();

        scale.x = scale.y = scale.z = 1;

        for (Transform tr = transform; tr; tr = tr.parent)
        {
            scale.x *= tr.localScale.x;
            scale.y *= tr.localScale.y;
            scale.z *= tr.localScale.z;
        }

        return scale;
    }

    /// <summary>
    /// Axis-aligned box centred on the board's position and as large as its accumulated scale; all
    /// world-to-board conversions use it.
    /// </summary>
    public virtual Bounds GetBoardWorldArea()
    {
        Bounds bo = new Bounds();
        Vector3 sc = GetWorldScale();

        bo.min = transform.position - sc / 2;
        bo.max = transform.position + sc / 2;

        return bo;
    }

    /// <summary>
    /// Distance in cells from the head cell to the ship's middle, (masts - 1) / 2: 1.5 for four
    /// masts, 0 for one.
    /// </summary>
    public virtual float GetMidShipCoordsOffset(eBShipType type)
    {
        float offs = 0;

        switch (type)
        {
            case eBShipType.mast4: offs = 1.5f; break;
            case eBShipType.mast3: offs = 1f; break;
            case eBShipType.mast2: offs = 0.5f; break;
            case eBShipType.mast1: offs = 0; break;
        }

        return offs;
    }

    /// <summary>
    /// Local centre of a ship. The head cell's centre is ((x - 5) / 10 + 0.05, (5 - y) / 10 - 0.05)
    /// on a 10-cell board, then the mid offset is added along the direction. A four-mast ship
    /// pointing down from (3, 2) gives (-0.15, 0.25), then y drops by 0.15 to 0.10, the middle of
    /// rows 2 to 5.
    /// </summary>
    public virtual Vector3 GetLocalPosition(BShipInfo ship)
    {
        Vector3 pos = new Vector3();

        pos.x = ((ship.x - boardSize / 2) / boardSizeF + 1 / boardSizeF / 2);
        pos.y = ((boardSize / 2 - ship.y) / boardSizeF - 1 / boardSizeF / 2);

        // offset
        pos += GetMidShipCoordsOffset(ship.type) * 1 / boardSizeF * Dir2LocalDirectionVector(ship.dir);

        return pos;
    }

    public virtual Vector2Int GetShipBoardPositionFromLocalPosition(Vector3 pos, BShipInfo ship)
    {
        return GetShipBoardPositionFromLocalPosition(pos, ship, /*clamp =*/true);
    }

    /// <summary>
    /// Inverse of GetLocalPosition: removes the mid offset, then maps x by x * 10 + 5 and y by 5 -
    /// y * 10. The example centre (-0.15, 0.10) returns to head (3, 2). The int cast truncates
    /// toward zero, and with clamp the head cell is forced onto the board, though the rest of the
    /// ship may still stick out.
    /// </summary>
    public virtual Vector2Int GetShipBoardPositionFromLocalPosition(Vector3 pos, BShipInfo ship, bool clamp)
    {
        Vector2Int p = new Vector2Int();

        // inverse
        pos -= GetMidShipCoordsOffset(ship.type) * 1 / boardSizeF * Dir2LocalDirectionVector(ship.dir);

        p.x = (int)(pos.x * boardSize + boardSize / 2);
        p.y = (int)(boardSize / 2 - pos.y * boardSize);

        if (clamp)
        {
            // clamp
            p.x = Mathf.Clamp(p.x, 0, boardSize - 1);
            p.y = Mathf.Clamp(p.y, 0, boardSize - 1);
        }

        return p;
    }

    /// <summary>
    /// Cell under a local point, ignoring the ship's mid offset; UpExt uses it to find which cell
    /// of a ship was tapped.
    /// </summary>
    public virtual Vector2Int GetBoardCoordsFromLocalPosition(Vector3 pos, BShipInfo ship)
    {
        Vector2Int p = new Vector2Int();

        // clamp
        p.x = (int)Mathf.Clamp(pos.x * boardSize + boardSize / 2, 0, boardSize - 1);
        p.y = (int)Mathf.Clamp(boardSize / 2 - pos.y * boardSize, 0, boardSize - 1);

        return p;
    }

    public virtual float GetLocalDirection(BShipInfo ship)
    {
        return Dir2LocalDirection(ship.dir);
    }

    public virtual Vector2Int[] GetBoardCoords(BShipInfo ship) // array of all left-top coords
    {
        return GetBoardCoords(ship.type, ship.x, ship.y, ship.dir);
    }

    /// <summary>
    /// Index 0 is the head cell at (x, y); each next mast steps one cell in the board direction,
    /// e.g. a three-mast ship pointing right from (2, 5) covers (2, 5), (3, 5), (4, 5).
    /// </summary>
    public virtual Vector2Int[] GetBoardCoords(eBShipType type, int x, int y, eBShipDir dir) // array of all left-top coords
    {
        int cnt = GetMastsCount(type);

        Vector2Int dirv = Dir2BoardDirection(dir);

        Vector2Int[] coords = new Vector2Int[cnt];

        for (int i = 0; i < cnt; i++) // m is [0]
        {
            coords[i].x = x + dirv.x * i;
            coords[i].y = y + dirv.y * i;
        }

        return coords;
    }

    /// <summary>
    /// Shifts the head just enough to bring every cell inside the board. Cells below 0 push the
    /// offset positive and cells past the edge pull it negative. A four-mast ship pointing right
    /// from x = 8 covers 8..11, giving offsets -1 then -2, so the head moves to 6 and the ship
    /// covers 6..9.
    /// </summary>
    public virtual Vector2Int ClampBoardPositionToBoard( eBShipType type, int x, int y, eBShipDir dir)
    {
        Vector2Int[] q = GetBoardCoords(type, x, y, dir);

        int offx = 0;
        int offy = 0;

        for (var i = 0; i < q.Length; i++)
        {
            if (q[i].x < 0) offx = Mathf.Max(-q[i].x, offx);
            else if (q[i].x >= boardSize) offx = Mathf.Min(boardSize - q[i].x - 1, offx);

            if (q[i].y < 0) offy = Mathf.Max(-q[i].y, offy);
            else if (q[i].y >= boardSize) offy = Mathf.Min(boardSize - q[i].y - 1, offy);
        }

        Vector2Int pos = new Vector2Int();
        pos.x = x + offx;
        pos.y = y + offy;
        return pos;
    }

    public virtual bool AreBoardCoordsInsideBoard( Vector2Int[] coords)
    {
        for (var i = 0; i < coords.Length; i++)
        {
            if (coords[i].x < 0 || coords[i].x >= boardSize || coords[i].y < 0 || coords[i].y >= boardSize) return false;
        }
        return true;
    }

    /// <summary>
    /// Linear search for one cell in a coordinate list.
    /// </summary>
    public virtual bool IsPointInCoords(int x, int y,  Vector2Int[] coords)
    {
        for (var j = 0; j < coords.Length; j++)
        {
            if (x == coords[j].x && y == coords[j].y) return true;
        }
        return false;
    }

    ///////////////
    public virtual bool IsValidShipPosition(BShipInfo ship, int x, int y, eBShipDir dir)
    {
        // Builds an occupancy map without this ship, so the ship never collides with itself.
        return IsValidShipPosition(ship, x, y, dir, FillShipsOnBoard(ship));
    }

    /// <summary>
    /// A position is valid when no other ship occupies any cell in the 3×3 block around each of the
    /// ship's cells, so ships may not touch even diagonally. Neighbours outside the board are
    /// skipped. The x and y parameters are reused as loop counters once the coordinates are built.
    /// </summary>
    public virtual bool IsValidShipPosition(BShipInfo ship, int x, int y, eBShipDir dir,  int[] board)
    {
        Vector2Int[] q = GetBoardCoords(ship.type, x, y, dir);

        for (var i = 0; i < q.Length; i++)
        {
            for (x = q[i].x - 1; x <= q[i].x + 1; x++)
            {
                if (x < 0 || x >= boardSize) continue;

                for (y = q[i].y - 1; y <= q[i].y + 1; y++)
                {
                    if (y < 0 || y >= boardSize) continue;
                    if (board[x + y * boardSize] >= 0) return false;
                }
            }
        }

        return true;
    }

    ///////////////
    public virtual bool IsShipSunkByClicks(BShipInfo ship)
    {
        Vector2Int[] q = GetBoardCoords(ship.type, ship.x, ship.y, ship.dir);

        for (var i = 0; i < q.Length; i++)
        {
            if (!clicks[q[i].x + q[i].y * boardSize]) return false;
        }

        return true;
    }

    /// <summary>
    /// Also true when the ships array is empty.
    /// </summary>
    public virtual bool AreAllShipsSunk()
    {
        for (var i = 0; i < ships.Length; i++) if (!IsShipSunkByClicks(ships[i])) return false;
        return true;
    }

    ///////////////
    // returns array with boardSize*boardSize length where -1 - empty, other - ship index
    public virtual int[] FillShipsOnBoard(BShipInfo except)
    {
        // Starts every cell at -1, then writes the owning ship's index into each occupied cell.
        int[] board = new int[boardSize * boardSize];

        for (int y = 0; y < boardSize; y++)
        {
            for (int x = 0; x < boardSize; x++) board[x + y * boardSize] = -1;
        }

        for (var q = 0; q < ships.Length; q++)
        {
            if (ships[q] == except) continue;
            // Ships parked off the board, as RandomizePositions does at x = -100, are left out.
            if (ships[q].x < 0) continue;

            Vector2Int[] lefts = GetBoardCoords(ships[q]);

            for (var i = 0; i < lefts.Length; i++) board[lefts[i].x + lefts[i].y * boardSize] = q;
        }

        return board;
    }

    ///////////////
    // offsetToMid - (0,0) in middle of board; otherwise (0.5,0.5)
    public virtual Vector3 GetLocalPositionFromWorldPosition(Vector3 point, bool offsetToMid)
    {
        Vector3 p = new Vector3();
        Bounds bo = GetBoardWorldArea();

        p.x = (point.x - bo.min.x) / (bo.max.x - bo.min.x);
        p.y = 1 - (bo.max.y - point.y) / (bo.max.y - bo.min.y);

        if (offsetToMid)
        {
            p.x -= 0.5f;
            p.y -= 0.5f;
        }

        return p;
    }

    /// <summary>
    /// Returns the board cell under a world point, or (-1, -1) when the point is outside or exactly
    /// on the border. The y fraction is flipped so row 0 is the top row; on a 10-cell board a point
    /// at 0.35 across and 0.12 down lands in cell (3, 1).
    /// </summary>
    public virtual Vector2Int GetBoardCoordsFromWorldPosition(Vector3 point)
    {
        Vector2Int p = new Vector2Int();

        Bounds bo = GetBoardWorldArea();

        Vector3 loc = GetLocalPositionFromWorldPosition(point, false);

        loc.y = 1 - loc.y;

        if (loc.x <= 0 || loc.x >= 1 || loc.y <= 0 || loc.y >= 1) p.x = p.y = -1;
        else
        {
            p.x = (int)Mathf.Clamp(loc.x * boardSize, 0, boardSize - 1);
            p.y = (int)Mathf.Clamp(loc.y * boardSize, 0, boardSize - 1);
        }

        return p;
    }

    public virtual BShipInfo GetShipFromWorldPosition(Vector3 point)
    {
        Vector2Int p = GetBoardCoordsFromWorldPosition(point);
        return GetShipFromBoardCoords(p.x, p.y);
    }

    public virtual int GetShipIndex(BShipInfo ship)
    {
        for (int q = 0; q < ships.Length; q++) if (ships[q] == ship) return q; return -1;
    }

    /// <summary>
    /// Checks every ship's cells in array order and returns the first ship covering the cell, or
    /// null.
    /// </summary>
    public virtual BShipInfo GetShipFromBoardCoords(int x, int y)
    {
        for (var q = 0; q < ships.Length; q++)
        {
            if (IsPointInCoords(x, y, GetBoardCoords(ships[q]))) return ships[q];
        }
        return null;
    }

    ///////////////
    public virtual void RandomizePositions()
    {
        for (var q = 0; q < ships.Length; q++)
        {
            ships[q].x = -100;
            ships[q].y = -100;
        }

        UnityEngine.Random.InitState(DateTime.Now.Millisecond + DateTime.Now.Second * 1000 + DateTime.Now.Minute * 1000 * 60);

        for (var q = 0; q < ships.Length; q++)
        {
            bool br = false;
            int[] board = null;
            int x = 0;
            int y = 0;
            int dir = 0;

            // Up to eight random tries, each clamped onto the board before the validity check.
            for (var i = 0; i < 8; i++) // maxPosAttempts = 8
            {
                // The map is rebuilt each try; ships already placed count as obstacles, the one
                // being placed and any still parked do not.
                board = FillShipsOnBoard(ships[q]);

                x = UnityEngine.Random.Range(0, boardSize);
                y = UnityEngine.Random.Range(0, boardSize);
                dir = UnityEngine.Random.Range(0, 4);

                Vector2Int p = ClampBoardPositionToBoard(ships[q].type, x, y, (eBShipDir)dir);
                x = p.x;
                y = p.y;

                if (IsValidShipPosition(ships[q], x, y, (eBShipDir)dir, board))
                {
                    br = true; break;
                }
            }

            // Scans cells in order from the last tried cell, advancing one cell per step and
            // wrapping at the row end and at the bottom, trying all four directions at each. The
            // clamp may move x and y, so the scan carries on from the clamped cell.
            if (!br)
            {
                for (int i = 0; i < boardSize * boardSize; i++) // maxPosAttempts = boardSize * boardSize
                {
                    if (++x >= boardSize)
                    {
                        x = 0;
                        y++;
                    }

                    if (y >= boardSize) y = 0;

                    for (dir = 0; dir < 4; dir++)
                    {
                        Vector2Int p = ClampBoardPositionToBoard(ships[q].type, x, y, (eBShipDir)dir);
                        x = p.x;
                        y = p.y;

                        if (IsValidShipPosition(ships[q], x, y, (eBShipDir)dir, board))
                        {
                            br = true; break;
                        }
                    }

                    if (br) break;
                }
            }

            // If even the scan fails, the whole layout is restarted from scratch and this pass
            // stops.
            if (!br)
            {
                RandomizePositions(); // start over...
                break;
            }

            // Stores the position, moves the ship object and refreshes the bad-position tint of
            // the whole fleet.
            SetEditingShipPos(ships[q], x, y, (eBShipDir)dir);
        }
    }

    ///////////////
    // used to save last layout in save
    public virtual string GetShipsAsString()
    {
        // Writes x;y;dir for each ship, all joined by ';', so the ten-ship fleet gives 30 fields;
        // the direction is stored as its integer value.
        string str = string.Empty;

        for (var q = 0; q < ships.Length; q++)
        {
            if (str.Length > 0) str += ";";

            str += ships[q].x + ";" + ships[q].y + ";" + ((int)ships[q].dir);
        }

        return str;
    }

    /// <summary>
    /// Rebuilds the default fleet without scene objects, then overwrites positions from the string.
    /// If the field count is not three per ship, the default layout is kept. A non-numeric field
    /// makes int.Parse throw.
    /// </summary>
    public virtual void ReadShipsFromString(string save)
    {
        FillShips(false);

        var el = save.Split(';');

        if (el.Length != ships.Length * 3) return;

        for (var q = 0; q < ships.Length; q++)
        {
            ships[q].x = int.Parse(el[q * 3 + 0]);
            ships[q].y = int.Parse(el[q * 3 + 1]);
            ships[q].dir = (eBShipDir)int.Parse(el[q * 3 + 2]);
        }
    }

    ///////////////
    // returns true if hit
    public virtual bool SetClick(int x, int y)
    {
        if (x < 0 || x >= boardSize || y < 0 || y >= boardSize || IsClick(x, y)) return false;

        clicks[x + y * boardSize] = true;

        BShipInfo hit = GetShipFromBoardCoords(x, y);

        // create hit/miss prefab
        GameObject p = (hit == null) ? missPrefab : hitPrefab;
        GameObject s = Instantiate(p, p.transform.position, p.transform.rotation) as GameObject;
        s.transform.parent = p.transform.parent;
        s.SetActive(true);
        s.transform.localScale = p.transform.localScale;

        // Marker goes to the cell centre with the same formula as GetLocalPosition, keeping the
        // template's z.
        float diff_m_x = (x - boardSize / 2) / boardSizeF + 1 / boardSizeF / 2;
        Vector3 vc1 = s.transform.localPosition;
        vc1.x = diff_m_x;
        s.transform.localPosition = vc1;

        float diff_m_y = (boardSize / 2 - y) / boardSizeF - 1 / boardSizeF / 2;
        Vector3 vc2 = s.transform.localPosition;
        vc2.y = diff_m_y;
        s.transform.localPosition = vc2;

        var diff_m_z = p.transform.localPosition.z;
        Vector3 vc3 = s.transform.localPosition;
        vc3.z = diff_m_z;
        s.transform.localPosition = vc3;

        // update board
        clicksObjects.Add(s);

        // When this shot completes a ship, the marker's animation is ended through SendMessage and
        // the ship object is replaced by its sunk prefab at the same place.
        if (hit != null)
        {
            if (IsShipSunkByClicks(hit))
            {
                // create big prefab (4m, 3m, ...)
                s.SendMessage("EndAnim");

                hit.sunk = true;
                if (hit.go) Destroy(hit.go);

                CreateShipGO(hit, true);
                UpdateShipPos(hit);

                // create in list sunk ships
                if (!isPlayerBoard)
                {
                    // Picks the first fleet slot of the same type not yet shown as sunk, so the
                    // display fills in fleet order per type rather than by which ship was hit. If
                    // none is free, q ends at ships.Length and the length check on the window's
                    // list decides whether anything is shown.
                    var q = 0;

                    for (q = 0; q < ships.Length; q++) if (ships[q].type == hit.type && sunkEnemyShips[q] == false) break;

                    if (q >= 0 && q < window.sunkEnemyShips2.Length)
                    {
                        sunkEnemyShips[q] = true;
                        p = GetShipPrefab(hit, true);

                        // Both of the window's sunk-ship placeholders for that slot are swapped
                        // for a sunk prefab clone with the same transform and parent, with its
                        // scale animation ended.
                        s = Instantiate(p, window.sunkEnemyShips2[q].transform.position, window.sunkEnemyShips2[q].transform.rotation) as GameObject;
                        s.transform.parent = window.sunkEnemyShips2[q].transform.parent;
                        s.SetActive(true);
                        s.transform.localScale = window.sunkEnemyShips2[q].transform.localScale;
                        if (((BattleshipsScaleAnim)s.GetComponent(typeof(BattleshipsScaleAnim)))) ((BattleshipsScaleAnim)s.GetComponent(typeof(BattleshipsScaleAnim))).EndAnim();
                        Destroy(window.sunkEnemyShips2[q]);
                        window.sunkEnemyShips2[q] = s;

                        s = Instantiate(p, window.sunkEnemyShips1[q].transform.position, window.sunkEnemyShips1[q].transform.rotation) as GameObject;
                        s.transform.parent = window.sunkEnemyShips1[q].transform.parent;
                        s.SetActive(true);
                        s.transform.localScale = window.sunkEnemyShips1[q].transform.localScale;
                        if (((BattleshipsScaleAnim)s.GetComponent(typeof(BattleshipsScaleAnim)))) ((BattleshipsScaleAnim)s.GetComponent(typeof(BattleshipsScaleAnim))).EndAnim();
                        Destroy(window.sunkEnemyShips1[q]);
                        window.sunkEnemyShips1[q] = s;
                    }
                }
            }
        }

        // Sound gets hit and sunk flags; sunk can only be true on a hit.
        StartCoroutine(window.PlayAudioSfx(hit != null, hit != null && hit.sunk));

        return hit != null;
    }

    /// <summary>
    /// Cells outside the board read as not shot.
    /// </summary>
    public virtual bool IsClick(int x, int y)
    {
        if (x < 0 || x >= boardSize || y < 0 || y >= boardSize) return false;
        return clicks[x + y * boardSize];
    }

    ///////////////
    public virtual void SetEditingShipPos(BShipInfo ship, int x, int y, eBShipDir dir)
    {
        ship.x = x;
        ship.y = y;
        ship.dir = dir;

        UpdateShipPos(ship);
        UpdateShipsBadPos();
    }

    /// <summary>
    /// New ships point down by default; the scene object is optional so saved layouts can be read
    /// without creating visuals.
    /// </summary>
    public virtual BShipInfo CreateShip(eBShipType type, int x, int y, bool createGO)
    {
        BShipInfo ship = new BShipInfo();

        ship.type = type;
        ship.x = x;
        ship.y = y;
        ship.dir = eBShipDir.down;

        if (createGO) CreateShipGO(ship, /*sunk =*/false);

        return ship;
    }

    public virtual GameObject GetShipPrefab(BShipInfo ship, bool sunk)
    {
        GameObject p = null;

        switch (ship.type)
        {
            case eBShipType.mast4: p = (!sunk) ? mast4Prefab : mast4SunkPrefab; break;
            case eBShipType.mast3: p = (!sunk) ? mast3Prefab : mast3SunkPrefab; break;
            case eBShipType.mast2: p = (!sunk) ? mast2Prefab : mast2SunkPrefab; break;
            case eBShipType.mast1: p = (!sunk) ? mast1Prefab : mast1SunkPrefab; break;
        }

        return p;
    }

    /// <summary>
    /// Clones the template next to it under the same parent and activates it, since templates are
    /// deactivated in Awake.
    /// </summary>
    public virtual void CreateShipGO(BShipInfo ship, bool sunk)
    {
        GameObject p = GetShipPrefab(ship, sunk);

        ship.go = Instantiate(p, p.transform.position, p.transform.rotation) as GameObject;
        ship.go.transform.parent = p.transform.parent;
        ship.go.SetActive(true);
        ship.go.transform.localScale = p.transform.localScale;
    }

    // new / go
    public virtual void FillShips(bool createGO)
    {
        ships = new BShipInfo[10];
        sunkEnemyShips = new bool[ships.Length]; // it's same length

        for (var q = 0; q < ships.Length; q++) ships[q] = new BShipInfo();

        ships[0] = CreateShip(eBShipType.mast4, 0, 0, createGO); // down by default
        ships[1] = CreateShip(eBShipType.mast3, 2, 0, createGO);
        ships[2] = CreateShip(eBShipType.mast3, 2, 4, createGO);
        ships[3] = CreateShip(eBShipType.mast2, 4, 0, createGO);
        ships[4] = CreateShip(eBShipType.mast2, 4, 3, createGO);
        ships[5] = CreateShip(eBShipType.mast2, 4, 6, createGO);
        ships[6] = CreateShip(eBShipType.mast1, 6, 0, createGO);
        ships[7] = CreateShip(eBShipType.mast1, 6, 2, createGO);
        ships[8] = CreateShip(eBShipType.mast1, 6, 4, createGO);
        ships[9] = CreateShip(eBShipType.mast1, 6, 6, createGO);

        UpdateShipsPos();
    }

    public virtual void UpdateShipsPos()
    {
        for (var q = 0; q < ships.Length; q++) UpdateShipPos(ships[q]);
    }

    /// <summary>
    /// Ships without a scene object are skipped. All ships share the four-mast template's z, and
    /// the ship being edited is moved 0.05 further along -z to separate it from the rest.
    /// </summary>
    public virtual void UpdateShipPos(BShipInfo ship)
    {
        if (!ship.go) return;

        Vector3 lp = GetLocalPosition(ship);
        lp.z = mast4Prefab.transform.localPosition.z;

        if (ship == editingShip) lp.z -= 0.05f;

        ship.go.transform.localPosition = lp;

        float dir = GetLocalDirection(ship);

        var vc3 = ship.go.transform.localEulerAngles;
        vc3.z = dir;
        ship.go.transform.localEulerAngles = vc3;
    }

    public virtual void UpdateShipsBadPos()
    {
        for (var q = 0; q < ships.Length; q++) UpdateShipBadPos(ships[q]);
    }

    public virtual bool AreSomeShipsOnBadPos()
    {
        for (var q = 0; q < ships.Length; q++) if (ships[q].badPos) return true; return false;
    }

    /// <summary>
    /// The bad-position flag is updated even without a scene object, so AreSomeShipsOnBadPos stays
    /// correct after ReadShipsFromString.
    /// </summary>
    public virtual void UpdateShipBadPos(BShipInfo ship)
    {
        ship.badPos = !IsValidShipPosition(ship, ship.x, ship.y, ship.dir);

        if (!ship.go) return;

        Color col = new Color();

        if (ship.badPos) col = mastBadPosColor;
        else
        {
            switch (ship.type)
            {
                case eBShipType.mast4: col = mast4Color; break;
                case eBShipType.mast3: col = mast3Color; break;
                case eBShipType.mast2: col = mast2Color; break;
                case eBShipType.mast1: col = mast1Color; break;
            }
        }

        ship.go.GetComponent<Renderer>().material.color = col;
    }

    ///////////////
    public virtual void RequiresExtInput(SendMessageParams p)
    {
        p.bret1 = true;
    }

    /// <summary>
    /// In edit mode a press on a ship grabs it. UpdateShipsPos first resets every ship's z,
    /// clearing any earlier lift. Otherwise a press only counts on the enemy board during the
    /// player's move and stores the pressed cell.
    /// </summary>
    public virtual void DownExt(RaycastHit hit)
    {
        if (isEditMode)
        {
            BShipInfo ship = GetShipFromWorldPosition(hit.point);

            if (ship != null && ship.go)
            {
                UpdateShipsPos();

                editingShip = ship;
                editingShipOffset = hit.point - editingShip.go.transform.position;
                wasEditDragging = false;

                UpdateShipPos(editingShip);
            }
        }
        else
        {
            if (isPlayerBoard) return;
            if (!window.IsPlayerMove()) return;

            clickBoardPos = GetBoardCoordsFromWorldPosition(hit.point);
        }
    }

    /// <summary>
    /// Converts the pointer minus the grab offset to a head cell. If any cell then falls outside
    /// the board the head is shifted back in, so a dragged ship always stays fully on the board.
    /// </summary>
    public virtual void DragExt(RaycastHit hit)
    {
        if (isEditMode)
        {
            if (editingShip != null)
            {
                wasEditDragging = true;

                Vector3 pos = GetLocalPositionFromWorldPosition(hit.point - editingShipOffset, true);
                Vector2Int boardPos = GetShipBoardPositionFromLocalPosition(pos, editingShip);
                Vector2Int[] coords = GetBoardCoords(editingShip.type, boardPos.x, boardPos.y, editingShip.dir);

                if (!AreBoardCoordsInsideBoard(coords)) boardPos = ClampBoardPositionToBoard(editingShip.type, boardPos.x, boardPos.y, editingShip.dir);

                SetEditingShipPos(editingShip, boardPos.x, boardPos.y, editingShip.dir);
            }
        }
    }

    /// <summary>
    /// In edit mode a release on the grabbed ship without any drag turns it to the previous
    /// direction value, wrapping to right below zero. offset is the distance from the head to the
    /// tapped cell along the ship, and the head is moved so the tapped cell keeps its place.
    /// Example: head (2, 0) and tap (2, 1) give offset 1; if the new direction is left, the head
    /// becomes (3, 1) and the ship covers (3, 1), (2, 1), (1, 1). The result is clamped onto the
    /// board.
    /// </summary>
    public virtual void UpExt(RaycastHit hit)
    {
        if (isEditMode)
        {
            BShipInfo ship = GetShipFromWorldPosition(hit.point);

            if (editingShip != null && ship == editingShip && !wasEditDragging)
            {
                Vector3 pos = GetLocalPositionFromWorldPosition(hit.point, true);
                Vector2Int clickPos = GetBoardCoordsFromLocalPosition(pos, editingShip);

                int newX = editingShip.x;
                int newY = editingShip.y;
                int newDir = (int)editingShip.dir - 1;

                if (newDir < 0) newDir = (int)eBShipDir.right;

                int offset = Mathf.Abs(clickPos.x - editingShip.x);
                if (offset == 0) offset = Mathf.Abs(clickPos.y - editingShip.y);

                switch (newDir)
                {
                    case (int)eBShipDir.up:
                        {
                            newX -= offset;
                            newY += offset;
                        }
                        break;

                    case (int)eBShipDir.left:
                        {
                            newX += offset;
                            newY += offset;
                        }
                        break;

                    case (int)eBShipDir.down:
                        {
                            newX += offset;
                            newY -= offset;
                        }
                        break;

                    case (int)eBShipDir.right:
                        {
                            newX -= offset;
                            newY -= offset;
                        }
                        break;
                }

                clickPos = ClampBoardPositionToBoard(editingShip.type, newX, newY, (eBShipDir)newDir);

                SetEditingShipPos(editingShip, clickPos.x, clickPos.y, (eBShipDir)newDir);
            }

            // The grab is released in every edit-mode case and the ship is repositioned to drop
            // its raised z.
            BShipInfo lastEditingShip = editingShip;

            editingShip = null;
            wasEditDragging = false;

            if (lastEditingShip != null) UpdateShipPos(lastEditingShip);
        }
        else
        {
            if (isPlayerBoard) return;
            if (!window.IsPlayerMove()) return;

            // A shot needs both the pressed and the released cell on the board and fires at the
            // release cell only if it has not been shot yet; the window's coroutine carries it
            // out.
            Vector2Int clickBoardPos2 = GetBoardCoordsFromWorldPosition(hit.point);

            if (clickBoardPos.x >= 0 && clickBoardPos2.x >= 0 && clickBoardPos2.y >= 0 && !IsClick(clickBoardPos2.x, clickBoardPos2.y))
                StartCoroutine(window.SetClickOnEnemyBoard(clickBoardPos2.x, clickBoardPos2.y));
        }
    }
}
