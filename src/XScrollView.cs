/*
 * A virtualized grid scroll view: only cells near the visible window get a RectTransform, taken
 * from a per-template pool or cloned from a template, and cells that leave the window are pooled
 * or destroyed. Items live in m_items as agents whose Index matches their list position, laid out
 * row-major under ColCount or column-major under RowCount. Drag callbacks feed pointer deltas into
 * m_updateItemPos, which clamps the scroll position, turns overscroll into an elastic offset,
 * hides cells that left the window and lays out the rest through m_setItemsPos. After release,
 * LateUpdate steps a small state machine at a minimum interval: inertia decays, then the view
 * either snaps to a cell (AutoAlign) or lets the elastic offset relax. Static mode uses existing
 * children as the items and toggles their active state instead of pooling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
[RequireComponent(typeof(RectMask2D))]
public class XScrollView : UIBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{        
    /// <summary>
    /// When set, the view snaps to a cell boundary once inertia has died down, instead of only
    /// settling the elastic offset.
    /// </summary>
    public bool AutoAlign;
    /// <summary>
    /// Default template for new items; if unset, m_init takes the first child, and outside Static
    /// mode the template is hidden.
    /// </summary>
    public RectTransform TempItem;
    
    /// <summary>
    /// Static mode: the children already under this transform are the items, and they are activated
    /// and deactivated rather than pooled.
    /// </summary>
    public bool Static;
    /// <summary>
    /// When set, m_updateSize resizes this RectTransform to the content size, never smaller than
    /// MinSize on either axis.
    /// </summary>
    public bool FixedMaxSize;
    public bool Horizontal = true;
    public bool Vertical = true;
    /// <summary>
    /// Zero or negative components are replaced by TempItem's rect size in m_initSize;
    /// initialization fails if either is still non-positive.
    /// </summary>
    public Vector2 CellSize = Vector2.zero;
    public Vector2 Spacing = Vector2.zero;
    /// <summary>
    /// ColCount fixes the column count and leaves rows unbounded; RowCount fixes rows and leaves
    /// columns unbounded, using ConstraintCount (at least 1).
    /// </summary>
    public XScrollViewConstraintType Constraint = XScrollViewConstraintType.ColCount;
    public int ConstraintCount = 1;
    public Vector2 MinSize = Vector2.zero;
    /// <summary>
    /// Extra rows and columns kept laid out on each side of the visible area.
    /// </summary>
    public int ShowBufferCount = 2;

    /// <summary>
    /// Values of m_dragState, which select what LateUpdate does each step.
    /// </summary>
    const int NONE = 0;
    const int DRAGING = 1;
    const int INERTIAL = 2;
    const int ELASTIC = 3;
    const int ALIGN = 4;
    /// <summary>
    /// Maximum number of recycled UIs kept per template name; any beyond this are destroyed.
    /// </summary>
    int m_uiPoolSize = 5;
    /// <summary>
    /// Parallel lists: m_uiPoolName[i] is the template name whose recycled RectTransforms are held
    /// in m_uiPool[i].
    /// </summary>
    List<string> m_uiPoolName = new List<string>();
    List<List<RectTransform>> m_uiPool= new List<List<RectTransform>>();

    Vector2 _viewSize;
    RectTransform _rectTransform;
    /// <summary>
    /// Content dimensions in cells (x = columns, y = rows), set by m_updateSize.
    /// </summary>
    Vector2 _contectSize;
    /// <summary>
    /// Content dimensions in local units, counting each cell plus its spacing.
    /// </summary>
    Vector2 _contectViewSize;
    bool _inited;

    /// <summary>
    /// Clamped scroll position: x runs from 0 down to view minus content width, y from 0 up to
    /// content minus view height.
    /// </summary>
    Vector2 _nowPosition = Vector2.zero;
    /// <summary>
    /// Part of the scroll position left over after whole cells, used as the layout offset for the
    /// window.
    /// </summary>
    Vector2 _nowGridPosOffset = Vector2.zero;
    /// <summary>
    /// First visible column (x) and row (y).
    /// </summary>
    Vector2 _nowGridStart = Vector2.zero;
    /// <summary>
    /// Window extent in columns (x) and rows (y), buffer included.
    /// </summary>
    Vector2 _nowGridSize = Vector2.zero;
    /// <summary>
    /// Where the buffer starts relative to _nowGridStart; zero or negative.
    /// </summary>
    Vector2 _bufferOffset = Vector2.zero;
    int _showRowCount = 1, _showColCount = 1;
    List<XScrollItemAgent> m_items = new List<XScrollItemAgent>();

    int _maxRow = 1;
    int _maxCol = 1;
    /// <summary>
    /// Whole cells (cell plus spacing) that fit in the view, at least 1; used for the end-index
    /// report.
    /// </summary>
    int m_rowsInView = 1;
    int m_colsInView = 1;
    /// <summary>
    /// Latest per-event pointer delta; after release it decays by m_inertiaRate each step.
    /// </summary>
    Vector2 m_inertiaMove = Vector2.zero;
    /// <summary>
    /// Overscroll offset added to the layout; each push past a bound adds 20% of the excess.
    /// </summary>
    Vector2 m_elasticMove = Vector2.zero;

    int m_dragState = 0;
    /// <summary>
    /// Set only when OnBeginDrag maps the pointer into the rect, so OnDrag and OnEndDrag ignore
    /// drags that did not start that way.
    /// </summary>
    bool m_isDraging = false;
    Vector2 m_lastPointerPos = Vector2.zero;
    /// <summary>
    /// Total displacement since the drag began; its sign picks the snap threshold in AutoAlign.
    /// </summary>
    Vector2 m_moveDirect = Vector2.zero;
    Vector2 m_moveStartPos = Vector2.zero;
    /// <summary>
    /// Last reported indices, so OnShowStartIndex and OnShowEndIndex fire only when the value
    /// changes.
    /// </summary>
    int m_oldStartIndex = -1;
    int m_oldEndIndex = -1;
    public System.Action<int> OnShowStartIndex;
    public System.Action<int> OnShowEndIndex;
    public System.Action<XScrollItem> OnShow;
    public System.Action<XScrollItem> OnRefresh;
    /// <summary>
    /// Per-step decay factor shared by the inertia, elastic and align motion.
    /// </summary>
    float m_inertiaRate = 0.7f;

    float m_updateDeltaTime = 0;
    /// <summary>
    /// Motion advances at most once per 0.03 s of accumulated frame time.
    /// </summary>
    float m_updateMinDeltaTime = 0.03f;

    /// <summary>
    /// Target _nowPosition for the ALIGN state.
    /// </summary>
    Vector2 m_alignPos = Vector2.zero;

    /// <summary>
    /// Anchors and pivots the item at the parent's top-left so that anchoredPosition is the cell's
    /// offset from that corner, then resizes it to CellSize when both components are positive.
    /// </summary>
    void m_fomatItem(RectTransform item)
    {
        if (item == null)
        {
            return;
        }
        item.anchorMin = new Vector2(0, 1);
        item.anchorMax = new Vector2(0, 1);
        item.pivot = new Vector2(0, 1);
        item.localScale = Vector3.one;
        item.localPosition = Vector3.zero;
        if (CellSize.x > 0 && CellSize.y > 0)
        {
            item.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, CellSize.x);
            item.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, CellSize.y);
        }
    }

#region 异步初始化

    /// <summary>
    /// Counts down in LateUpdate; when it reaches 0, view and cell sizes are read again once and it
    /// drops to -1.
    /// </summary>
    int m_delayInitSize = 1;

    /// <summary>
    /// Recomputes content size from the item count. Example with ColCount, _maxCol 3 and 7 items:
    /// col 3, row ceil(7/3) = 3. With fewer items than the constraint, the content is a single row
    /// (or column), and 0 items give 0 columns.
    /// </summary>
    void m_updateSize()
    {
        if(!_inited){
            return;
        }
        int row = 1;
        int col = 1;
        if (Constraint == XScrollViewConstraintType.RowCount)
        {
            if(m_items.Count < _maxRow)
            {
                row = m_items.Count;
                col = 1;
            }else{
                row = _maxRow;
                col = Mathf.CeilToInt(m_items.Count / (float)_maxRow);
            }
        }
        else
        {
            if (m_items.Count < _maxCol)
            {
                row = 1;
                col = m_items.Count;
            }
            else
            {
                col = _maxCol;
                row = Mathf.CeilToInt(m_items.Count / (float)_maxCol);
            }
        }
        _contectSize = new Vector2(col, row);
        _contectViewSize = new Vector2(col * (CellSize.x + Spacing.x), row * (CellSize.y + Spacing.y));
        // Resize the view to fit the content, no smaller than MinSize, and recompute how many
        // cells fit and how many are laid out.
        if (FixedMaxSize)
        {
            Vector2 newViewSize = _contectViewSize;
            if (newViewSize.x < MinSize.x)
            {
                newViewSize.x = MinSize.x;
            }
            if (newViewSize.y < MinSize.y)
            {
                newViewSize.y = MinSize.y;
            }
            _viewSize = newViewSize;
            m_rowsInView = (int)(_viewSize.y / (CellSize.y + Spacing.y));
            if(m_rowsInView < 1)
                m_rowsInView = 1;
            // Example: 4 rows in view and ShowBufferCount 2 give 8 rows laid out, capped at
            // _maxRow.
            _showRowCount = m_rowsInView + ShowBufferCount * 2;
            if(_showRowCount > _maxRow)
                _showRowCount = _maxRow;
            m_colsInView = (int)(_viewSize.x / (CellSize.x + Spacing.x));
            if(m_colsInView < 1)
                m_colsInView = 1;
            _showColCount = m_colsInView + ShowBufferCount * 2;
            if(_showColCount > _maxCol)
                _showColCount = _maxCol;
            
            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newViewSize.x);
            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newViewSize.y);
        }
    }

    /// <summary>
    /// When no Graphic is present, adds NoDrawingRayCast; RectMask2D is ensured in every case.
    /// </summary>
    void Awake()
    {
        Graphic g = gameObject.GetComponent<Graphic>();
        if(g == null){
            UnityEx.SafeAddComponent<NoDrawingRayCast>(gameObject);
        }
        UnityEx.SafeAddComponent<RectMask2D>(gameObject);
    }
    void Start()
    {
        m_init();
    }

    /// <summary>
    /// Base-class init hook; it delegates to m_init, which returns early once initialized.
    /// </summary>
    protected override bool OnInit(){
        return m_init();
    }

    Vector2 m_getRectUISize(RectTransform rect)
    {
        return rect.rect.size;
    }

    /// <summary>
    /// Returns true at once after one successful run. It fails while CellSize can't be resolved, so
    /// later calls try again. On success it loads static children, sizes the content and lays out
    /// at position zero.
    /// </summary>
    bool m_init()
    {
        if (_inited)
        {
            return true;
        }
        _rectTransform = transform as RectTransform;
        // Fallback template is the first child.
        if(TempItem == null && transform.childCount > 0){
            RectTransform p = transform.GetChild(0) as RectTransform;
            TempItem = p;
        }

        // In pooled mode the template stays hidden; new clones are activated when they are
        // instantiated.
        if (!Static && TempItem != null)
        {
            TempItem.gameObject.SetActive(false);
        }
        if (!m_initSize())
        {
            return false;
        }
        // _inited must be set before m_updateSize and m_updateItemPos, which both check it
        // (m_updateItemPos through m_init).
        _inited = true;
        m_loadStaticItems();
        m_updateSize();
        m_updateItemPos(Vector2.zero);
        return _inited;
    }

    /// <summary>
    /// Reads the view size, resolves CellSize and derives the grid limits and window counts.
    /// Example: view height 400, CellSize.y 100, ShowBufferCount 2 give _showRowCount = 4 + 4 = 8.
    /// Show counts divide by the cell size alone; in-view counts divide by cell plus spacing.
    /// </summary>
    bool m_initSize()
    {
        _viewSize = m_getRectUISize(_rectTransform);
        if (CellSize.x <= 0 || CellSize.y <= 0)
        {
            if (TempItem != null)
            {
                CellSize = m_getRectUISize(TempItem);
            }
        }
        if (CellSize.x <= 0)
        {
            return false;
        }
        if (CellSize.y <= 0)
        {
            return false;
        }
        if (ConstraintCount < 1)
        {
            ConstraintCount = 1;
        }
        if (Constraint == XScrollViewConstraintType.ColCount)
        {
            // The unconstrained axis is int.MaxValue, so caps against it never take effect.
            _maxRow = int.MaxValue;
            _maxCol = ConstraintCount;
        }
        else
        {
            _maxCol = int.MaxValue;
            _maxRow = ConstraintCount;
        }
        _showRowCount = (int)(_viewSize.y / CellSize.y) + ShowBufferCount * 2;
        if(_showRowCount > _maxRow)
            _showRowCount = _maxRow;
        _showColCount = (int)(_viewSize.x / CellSize.x) + ShowBufferCount * 2;
        if(_showColCount > _maxCol)
            _showColCount = _maxCol;
        m_rowsInView = Mathf.Max(1, (int)(_viewSize.y / (CellSize.y + Spacing.y)));
        m_colsInView = Mathf.Max(1, (int)(_viewSize.x / (CellSize.x + Spacing.x)));
        return true;
    }

    /// <summary>
    /// Moves the content by the pointer delta since the last event, in this rect's local space, and
    /// keeps that delta as inertia for the release.
    /// </summary>
    public void OnDrag(PointerEventData pdata)
    {
        if(!m_isDraging){
            return;
        }
        m_dragState = DRAGING;
        Vector2 pointerPos = Vector2.zero;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, pdata.position, pdata.pressEventCamera, out pointerPos))
        {
            m_moveDirect = pointerPos - m_moveStartPos;
            m_inertiaMove = pointerPos - m_lastPointerPos;
            m_updateItemPos(m_inertiaMove);
            m_lastPointerPos = pointerPos;
        }
    }

    /// <summary>
    /// A drag starts only if the press position maps onto the rect's plane.
    /// </summary>
    public void OnBeginDrag(PointerEventData pdata)
    {
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, pdata.position, pdata.pressEventCamera, out m_lastPointerPos))
        {
            m_isDraging = true;
            m_moveDirect = Vector2.zero;
            m_moveStartPos = m_lastPointerPos;
        }
    }

    /// <summary>
    /// The last delta becomes the starting inertia for the INERTIAL state in LateUpdate. If the
    /// mapping fails, p stays zero, and that zero is what m_moveDirect is measured from.
    /// </summary>
    public void OnEndDrag(PointerEventData pdata)
    {
        if (!m_isDraging)
        {
            return;
        }
        Vector2 p = Vector2.zero;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, pdata.position, pdata.pressEventCamera, out p))
        {
            m_inertiaMove = p - m_lastPointerPos;
        }else{
            m_inertiaMove = Vector2.zero;
        }
        m_moveDirect = p - m_moveStartPos;
        m_dragState = INERTIAL;
        m_isDraging = false;
    }
    
    /// <summary>
    /// Maps a grid cell to an item index: row-major under ColCount (row * _maxCol + col),
    /// column-major under RowCount. Example with ColCount and 3 columns: row 2, col 1 gives 7. A
    /// value past the constrained axis returns -1, and callers also check against Count.
    /// </summary>
    int m_index(int row, int col)
    {
        if (Constraint == XScrollViewConstraintType.RowCount)
        {
            if(row >= _maxRow){
                return -1;
            }
            return col * _maxRow + row;
        }
        else if (Constraint == XScrollViewConstraintType.ColCount)
        {
            if(col >= _maxCol){
                return -1;
            }
            return row * _maxCol + col;
        }
        return -1;
    }

    /// <summary>
    /// Inverse of m_index, returned as (col, row); an out-of-range index gives (int.MaxValue,
    /// int.MaxValue). Example with ColCount and 3 columns: index 7 gives (1, 2).
    /// </summary>
    Vector2 m_index2grid(int i)
    {
        if(i < 0 || i >= m_items.Count){
            return new Vector2(int.MaxValue, int.MaxValue);
        }
        int row = 0, col = 0;
        if (Constraint == XScrollViewConstraintType.RowCount)
        {
            col = i / _maxRow;
            row = i % _maxRow;
            return new Vector2(col, row);
        }
        else if (Constraint == XScrollViewConstraintType.ColCount)
        {
            row = i / _maxCol;
            col = i % _maxCol;
            return new Vector2(col, row);
        }
        return new Vector2(int.MaxValue, int.MaxValue); ;
    }

    /// <summary>
    /// Tests the item's cell against _nowGridStart shifted by _bufferOffset and extended by
    /// _contectSize; Add and Del use it to decide whether to lay out again.
    /// </summary>
    bool m_inBufferView(int i)
    {
        Vector2 grid = m_index2grid(i);
        return grid.x >= _nowGridStart.x + _bufferOffset.x && grid.x <= _nowGridStart.x + _contectSize.x
            && grid.y >= _nowGridStart.y + _bufferOffset.y && grid.y <= _nowGridStart.y + _contectSize.y;
    }

    /// <summary>
    /// Central layout step: adds deltaMove to the scroll position, clamps it, works out the new
    /// window, hides cells that left it and lays out the window. Returns whether the position or
    /// the window changed, and ALIGN treats false as a stop signal. Because it calls m_init, it can
    /// trigger the first initialization.
    /// </summary>
    bool m_updateItemPos(Vector2 deltaMove)
    {
        if(!m_init()){
            return false;
        }
        Vector2 c = _nowPosition;
        if (Horizontal)
        {
            // Scrolls only when the content is wider than the view; otherwise all movement goes
            // into the elastic offset.
            if (_contectViewSize.x > _viewSize.x)
            {
                c.x += deltaMove.x;
                // Past the far end: 20% of the overshoot becomes elastic and the position is
                // clamped. Example: view 300, content 500, c.x -220 give an overshoot of -20,
                // elastic -4 and c.x -200.
                if (_contectViewSize.x + c.x < _viewSize.x)
                {
                    m_elasticMove.x += (c.x - _viewSize.x + _contectViewSize.x) * 0.2f;
                    c.x = _viewSize.x - _contectViewSize.x;
                }
                if (c.x > 0)
                {
                    m_elasticMove.x += c.x * 0.2f;
                    c.x = 0;
                }
            }else{
                m_elasticMove.x += deltaMove.x * 0.2f;
            }
            // Horizontal elastic is capped at half the view in the positive direction only.
            if (m_elasticMove.x > _viewSize.x * 0.5f)
            {
                m_elasticMove.x = _viewSize.x * 0.5f;
            }
        }
        if (Vertical)
        {
            // Same on y, where positive y scrolls further into the content, within 0 to content
            // minus view.
            if (_contectViewSize.y > _viewSize.y)
            {
                c.y += deltaMove.y;
                if (_contectViewSize.y - _viewSize.y < c.y)
                {
                    m_elasticMove.y += (c.y - _contectViewSize.y + _viewSize.y) * 0.2f;
                    c.y = _contectViewSize.y - _viewSize.y;
                }
                if (c.y < 0)
                {
                    m_elasticMove.y += c.y * 0.2f;
                    c.y = 0;
                }
            }else{
                m_elasticMove.y += deltaMove.y * 0.2f;
            }
            // Vertical elastic is capped at half the view in the negative direction only.
            if (m_elasticMove.y < _viewSize.y * -0.5f)
            {
                m_elasticMove.y = _viewSize.y * -0.5f;
            }
        }
        // r is the first visible row and g the first visible column; c.x is negative, so its sign
        // is flipped. Example: cell 100 plus spacing 10 and c.y 250 give r = 2 and a y offset of
        // 250 - 220 = 30.
        int r = (int)(c.y / (CellSize.y + Spacing.y));
        int g = -(int)(c.x / (CellSize.x + Spacing.x));
        _nowGridPosOffset = new Vector2(c.x + g * (CellSize.x + Spacing.x), c.y - r * (CellSize.y + Spacing.y));
        int rs = _showRowCount;
        int cs = _showColCount;
        // The buffer normally starts ShowBufferCount - 1 cells before the first visible cell, and
        // less near the start so it never goes below 0. Example with ShowBufferCount 2: r = 0
        // gives brow 0, r = 5 gives brow -1.
        int brow = -ShowBufferCount + 1;
        int bcol = -ShowBufferCount + 1;
        if (r < ShowBufferCount)
        {
            brow = -r;
        }
        if (g < ShowBufferCount)
        {
            bcol = -g;
        }
        // New window in grid coordinates: rows sr to er, columns sc to ec.
        int sr = r + brow;
        int sc = g + bcol;
        int er = sr + rs - 1;
        int ec = sc + cs - 1;
        // Cells that are hidden are first moved far off-screen.
        Vector2 outPos = new Vector2(-10000,-10000);

        //用于移除屏幕外的Item
        for (int er1 = 0; er1 < _nowGridSize.y; er1++)
        {
            for (int er2 = 0; er2 < _nowGridSize.x; er2++)
            {
                // Walks the previous window; here row holds a column and col a row, matching the
                // m_index(col, row) call below.
                int row = (int)_nowGridStart.x + er2 + bcol;
                int col = (int)_nowGridStart.y + er1 + brow;

                if (col < sr || col > er || row < sc || row > ec)
                {
                    int i2 = m_index(col, row);
                    if(i2 < 0 || i2 >= m_items.Count){
                        continue;
                    }
                    XScrollItemAgent item = m_items[i2];
                    // Only visible agents are moved off and hidden, which may pool or destroy
                    // their UI.
                    if(item.Visbale){
                        if(item.UI != null){
                            Vector2 pos = m_gridPosition((er1 + brow), er2 + bcol);
                            pos += outPos;
                            item.UI.anchoredPosition = pos;
                        }
                        m_setItemVisable(item, false);
                    }
                }
            }
        }
        // Compared against the old state before the fields are overwritten.
        bool b2 = (_nowPosition != c || _nowGridStart.x != g || _nowGridStart.y != r || _nowGridSize.y != rs || _nowGridSize.x != cs || _bufferOffset.x != bcol || _bufferOffset.y != brow);
        _nowPosition = c;
        _nowGridStart.x = g;
        _nowGridStart.y = r;
        _nowGridSize.y = rs;
        _nowGridSize.x = cs;
        _bufferOffset.x = bcol;
        _bufferOffset.y = brow;
        // Lays out using the leftover part of the position plus the elastic overscroll.
        m_setItemsPos(_nowGridPosOffset + m_elasticMove);
        return b2;
    }

    /// <summary>
    /// Places every cell of the current window at its grid position from the buffer start plus
    /// offset, first making hidden agents visible, which gets them a UI. It then reports the first
    /// and last visible indices when they change.
    /// </summary>
    void m_setItemsPos(Vector2 offset){
        for (int er1 = 0; er1 < _nowGridSize.y; er1++)
        {
            for (int er2 = 0; er2 < _nowGridSize.x; er2++)
            {
                int row = (int)(er1 + _nowGridStart.y + _bufferOffset.y);
                int col = (int)(er2 + _nowGridStart.x + _bufferOffset.x);

                int i = m_index(row, col);
                if(i < 0 || i >= m_items.Count){
                    continue;
                }
                XScrollItemAgent item = m_items[i];
                if (!item.Visbale)
                {
                    m_setItemVisable(item, true);
                }
                if (item.UI != null)
                {
                    Vector2 pos = m_gridPosition((er1 + (int)_bufferOffset.y), (er2 + (int)_bufferOffset.x));
                    pos += offset;
                    m_setItemUIPos(item.UI, pos);
                }
            }
        }
        // The start index is the first visible cell, buffer excluded.
        int startIndex = m_index((int)_nowGridStart.y, (int)_nowGridStart.x);
        if(OnShowStartIndex != null && startIndex != m_oldStartIndex){
            m_oldStartIndex = startIndex;
            OnShowStartIndex(startIndex);
        }
        // Last cell of the block m_rowsInView rows by m_colsInView columns that starts at the
        // first visible cell.
        int endIndex = m_index((int)_nowGridStart.y + m_rowsInView - 1, (int)_nowGridStart.x + m_colsInView - 1);
        if(OnShowEndIndex != null && endIndex != m_oldEndIndex){
            m_oldEndIndex = endIndex;
            OnShowEndIndex(endIndex);
        }
    }

    void m_setItemUIPos(RectTransform ui, Vector2 pos)
    {
        ui.anchoredPosition = pos;
    }

    /// <summary>
    /// Top-left offset of cell (r, c) from the window origin; rows go downward, hence negative y.
    /// Example: cell 100x50 with spacing 10 puts (2, 1) at (110, -120).
    /// </summary>
    Vector2 m_gridPosition(int r, int c)
    {
        return new Vector2(c * (CellSize.x + Spacing.x), -r * (CellSize.y + Spacing.y));
    }

    /// <summary>
    /// Showing: in pooled mode, takes the most recently pooled UI for the template name or clones
    /// the template, then fires OnShow. Hiding: Static deactivates the UI; otherwise it goes back
    /// to its pool unless the pool is full (then it is destroyed), or it is destroyed when there is
    /// no template. The agent records the new visibility in every case.
    /// </summary>
    void m_setItemVisable(XScrollItemAgent item, bool show)
    {
        if (show)
        {
            if(item.UI == null && item.TempUI != null){
                string name = item.TempUI.name;
                int index = -1;
                // Finds the template's pool by name with a linear search; templates that share a
                // name share a pool.
                for(int i = 0; i < m_uiPoolName.Count; i++){
                    if(m_uiPoolName[i] == name){
                        index = i;
                        break;
                    }
                }
                List<RectTransform> pool;
                if(index == -1){
                    m_uiPoolName.Add(name);
                    pool = new List<RectTransform>();
                    m_uiPool.Add(pool);
                }else{
                    pool = m_uiPool[index];
                }
                RectTransform rect;
                if(pool.Count == 0){
                    // Only new clones are activated here; pooled UIs are reused as they are.
                    rect = RectTransform.Instantiate<RectTransform>(item.TempUI, transform);
                    rect.gameObject.SetActive(true);
                }else{
                    int i = pool.Count - 1;
                    rect = pool[i];
                    pool.RemoveAt(i);
                }
                // Resets anchors, scale, position and size for new and recycled UIs alike.
                m_fomatItem(rect);
                item.SetUI(rect);
            }
            if (item.UI != null)
            {
                // Static children are toggled active instead of pooled.
                if (Static)
                {
                    item.UI.gameObject.SetActive(true);
                }
                if (OnShow != null)
                {
                    OnShow(item);
                }
            }
        }
        else
        {
            if (item.UI != null)
            {
                if (Static)
                {
                    item.UI.gameObject.SetActive(false);
                }
                else
                {
                    //回收
                    if(item.TempUI != null){
                        string name = item.TempUI.name;
                        int index = -1;
                        for(int i = 0; i < m_uiPoolName.Count; i++){
                            if(m_uiPoolName[i] == name){
                                index = i;
                                break;
                            }
                        }
                        List<RectTransform> pool;
                        if(index == -1){
                            m_uiPoolName.Add(name);
                            pool = new List<RectTransform>();
                            m_uiPool.Add(pool);
                        }else{
                            pool = m_uiPool[index];
                        }
                        // Each template keeps at most m_uiPoolSize (5) pooled UIs.
                        if(pool.Count < m_uiPoolSize){
                            pool.Add(item.UI);
                        }else{
                            // DestroyImmediate removes the object at once rather than at the end
                            // of the frame.
                            GameObject.DestroyImmediate(item.UI.gameObject);
                        }
                        item.SetUI(null);
                    }else{
                        GameObject.DestroyImmediate(item.UI.gameObject);
                        item.SetUI(null);
                    }
                }
            }
        }
        item.SetVisable(show);
    }

    /// <summary>
    /// Static mode: replaces the item list with one agent per RectTransform child, with no data or
    /// template, and formats each to the grid.
    /// </summary>
    private void m_loadStaticItems()
    {
        if (!Static)
        {
            return;
        }
        m_items.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            RectTransform rect = transform.GetChild(i) as RectTransform;
            if (rect != null)
            {
                m_fomatItem(rect);
                XScrollItemAgent agent = new XScrollItemAgent(null, null);
                agent.SetUI(rect);
                m_items.Add(agent);
                agent.SetIndex(i);
                agent.SetStatic(true);
            }
        }
    }

    /// <summary>
    /// Runs the delayed size refresh, then advances motion at most once per interval. INERTIAL
    /// decays the release delta; ELASTIC decays the overscroll; ALIGN moves toward m_alignPos;
    /// DRAGING calls OnRefresh for the window's visible cells.
    /// </summary>
    private void LateUpdate()
    {
        // With the starting value 1, the first LateUpdate counts down to 0 and the second re-reads
        // the sizes and sets -1.
        if(m_delayInitSize > 0){
            m_delayInitSize--;
        }else if (m_delayInitSize == 0){
            m_initSize();
            m_delayInitSize--;
        }
        
        if(m_dragState == NONE){
            return;
        }
        m_updateDeltaTime += Time.deltaTime;
        if(m_updateDeltaTime < m_updateMinDeltaTime){
            return;
        }
        // Subtracts the interval rather than zeroing, so leftover time carries over, yet each
        // frame runs at most one step.
        m_updateDeltaTime -= m_updateMinDeltaTime;
        if(!m_init()){
            return;
        }
        
        if(m_dragState == INERTIAL){
            // Example: inertia 20 becomes 14, 9.8, 6.86, 4.8, 3.36, 2.35 and stops after six
            // steps, since 2.35 is not above 3.
            if (Mathf.Abs(m_inertiaMove.x) > 3 || Mathf.Abs(m_inertiaMove.y) > 3)
            {
                m_inertiaMove.x = m_inertiaMove.x * m_inertiaRate;
                m_inertiaMove.y = m_inertiaMove.y * m_inertiaRate;
                m_updateItemPos(m_inertiaMove);
            }else{
                if(AutoAlign)
                {
                    // Snapping drops the overscroll; the target is derived from the current first
                    // visible cell.
                    m_elasticMove = Vector2.zero;
                    m_dragState = ALIGN;
                    //计算对齐位置
                    int col = (int)_nowGridStart.x;
                    int row = (int)_nowGridStart.y;
                    float cx = _nowGridPosOffset.x;
                    float cy = _nowGridPosOffset.y;
                    float absX = Mathf.Abs(cx);
                    float absY = Mathf.Abs(cy);
                    // Within the scroll range, a rightward total drag moves to the next column
                    // only when the remainder exceeds 75% of a cell, and a leftward one when it
                    // exceeds 25%. Example: cell 100, remainder 40, leftward gives col + 1.
                    if(_nowPosition.x <= 0 && _nowPosition.x > (_viewSize.x - _contectViewSize.x))//滑动范围内 
                    {
                        if(m_moveDirect.x > 0)
                        {
                            if(absX > (CellSize.x * 0.75f))
                                col += 1;
                        }else if(m_moveDirect.x < 0)
                        {
                            if(absX > (CellSize.x * 0.25f ))
                                col += 1;
                        }
                    }
                    // Vertically, a downward (negative) drag needs 75% of a cell and an upward one
                    // 25%.
                    if(_nowPosition.y >= 0 && _nowPosition.y < (_contectViewSize.y - _viewSize.y))//滑动范围内 
                    {
                        if(m_moveDirect.y < 0)
                        {
                            if(absY > (CellSize.y * 0.75f) )
                                row += 1;
                        }else if(m_moveDirect.y > 0)
                        {
                            if(absY > (CellSize.y * 0.25f) )
                                row += 1;
                        }
                    }
                    // Clamps to the grid; on the unconstrained axis the maximum is int.MaxValue.
                    if (col < 0)
                    {
                        col = 0;
                    }
                    if(col >= _maxCol)
                    {
                        col = _maxCol - 1;
                    }
                    if (row < 0)
                    {
                        row = 0;
                    }
                    if(row >= _maxRow)
                    {
                        row = _maxRow - 1;
                    }
                    // The target position is the negated cell offset, matching the sign convention
                    // of _nowPosition.
                    m_alignPos = m_gridPosition(row, col) * -1;
                }else{
                    m_dragState = ELASTIC;
                }
                m_inertiaMove = Vector2.zero;
            }
        }
        else if (m_dragState == ELASTIC)
        {
            // The elastic offset decays toward zero by changing the layout only; the scroll
            // position is unchanged.
            if (Mathf.Abs(m_elasticMove.x) > 1.5f || Mathf.Abs(m_elasticMove.y) > 1.5f)
            {
                m_elasticMove.x = m_elasticMove.x * m_inertiaRate;
                m_elasticMove.y = m_elasticMove.y * m_inertiaRate;
                m_setItemsPos(m_elasticMove + _nowGridPosOffset);
            }
            else
            {
                m_dragState = NONE;
                m_elasticMove = Vector2.zero;
            }
        }else if(m_dragState == ALIGN)
        {
            // Example: 100 remaining moves 70, then 21, 6.3 and 1.89; the last 0.81 is within 1.5,
            // so it is applied in full and the state becomes ELASTIC.
            Vector2 dt = m_alignPos - _nowPosition;
            if (Mathf.Abs(dt.x) > 1.5f || Mathf.Abs(dt.y) > 1.5f)
            {
                dt *= m_inertiaRate;
            }else{
                m_dragState = ELASTIC;
            }
            // When clamping leaves the position and window unchanged, the align ends.
            if(!m_updateItemPos(dt)){
                m_dragState = ELASTIC;
            }
        }else{
            for (int er1 = 0; er1 < _nowGridSize.y; er1++)
            {
                for (int er2 = 0; er2 < _nowGridSize.x; er2++)
                {
                    int i = m_index((int)(er1 + _nowGridStart.y + _bufferOffset.y), (int)(er2 + _nowGridStart.x + _bufferOffset.x));
                    if(i < 0 || i >= m_items.Count){
                        continue;
                    }

                    XScrollItemAgent item = m_items[i];
                    if (item.Visbale && OnRefresh != null)
                    {
                        OnRefresh(item);
                    }
                }
            }
        }
    }

#endregion

#region 数据操作

    public int Count{
        get{
            return m_items.Count;
        }
    }

    public XScrollItem Add(object data, RectTransform temp)
    {
        return Add(data, m_items.Count, temp);
    }

    public XScrollItem Add(object data)
    {
        return Add(data, m_items.Count, TempItem);
    }

    public XScrollItem Add(object data, int at)
    {
        return Add(data, at, TempItem);
    }

    /// <summary>
    /// Creates an agent for data using temp or else TempItem, and returns null if neither exists.
    /// It appends when at is at or past the end; otherwise a negative at becomes 0, later indices
    /// shift up and the agent is inserted. A UI is attached only when the cell is shown.
    /// </summary>
    public XScrollItem Add(object data, int at, RectTransform temp)
    {
        if(temp == null){
            temp = TempItem;
        }
        if(temp == null){
            return null;
        }
        XScrollItemAgent item = new XScrollItemAgent(data, temp);
        if (m_items.Count == 0 || at >= m_items.Count)
        {
            item.SetIndex(m_items.Count);
            m_items.Add(item);
        }
        else
        {
            if (at < 0)
            {
                at = 0;
            }
            // Renumbers from the end so each agent's Index keeps matching its list position after
            // the insert.
            for (int i = m_items.Count - 1; i >= at; i--)
            {
                m_items[i].SetIndex(m_items[i].Index + 1);
            }
            item.SetIndex(at);
            m_items.Insert(at, item);
        }
        // After init, content size is recomputed, and the window is laid out again when the insert
        // position is in the window.
        if (_inited)
        {
            m_updateSize();
            if (m_inBufferView(at))
            {
                m_updateItemPos(Vector2.zero);
            }
        }

        return item;
    }

    /// <summary>
    /// Hides the item (pooling or destroying its UI), removes it and renumbers later items; an
    /// out-of-range index does nothing.
    /// </summary>
    public void Del(int index)
    {
        if(index < 0 || index >= m_items.Count){
            return;
        }
        for (int i = m_items.Count - 1; i > index; i--)
        {
            m_items[i].SetIndex(m_items[i].Index - 1);
        }
        m_setItemVisable(m_items[index], false);
        m_items.RemoveAt(index);

        if (_inited)
        {
            m_updateSize();
            if (m_inBufferView(index))
            {
                m_updateItemPos(Vector2.zero);
            }
        }
    }

    /// <summary>
    /// Destroys every item's UI directly, without using the pool, and resets the scroll position
    /// and window fields.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < m_items.Count; i++)
        {
            if (m_items[i].UI != null)
            {
                GameObject.DestroyImmediate(m_items[i].UI.gameObject);
            }
        }
        m_items.Clear();
        _nowPosition = Vector2.zero;
        _nowGridPosOffset = Vector2.zero;
        _nowGridStart = Vector2.zero;
        _nowGridSize = Vector2.zero;
        _bufferOffset = Vector2.zero;
    }

    /// <summary>
    /// Returns a new array; later Add or Del calls do not change it.
    /// </summary>
    public XScrollItem[] GetAllItems()
    {
        XScrollItem[] items = m_items.ToArray();
        return items;
    }

    public XScrollItem Get(int index)
    {
        if(index < 0 || index >= m_items.Count){
            return null;
        }
        return  m_items[index];
    }

#endregion

    /// <summary>
    /// Starts an animated move to the first cell through the ALIGN state; ignored while any drag or
    /// motion is in progress.
    /// </summary>
    public void ToFirst()
    {
        if (m_dragState != NONE)
            return;
        m_dragState = ALIGN;
        m_alignPos = m_gridPosition(0, 0) * -1;
    }

    /// <summary>
    /// Targets the last item's cell, then pulls back by the view size minus one cell plus spacing
    /// so that cell ends at the far edge. Example: view 300, cell 100, spacing 10 give a range of
    /// 190, so column 5 moves from -550 to -360. On an axis where this doesn't apply, the current
    /// position is kept.
    /// </summary>
    public void ToLast()
    {
        if (m_dragState != NONE)
            return;
        m_dragState = ALIGN;
        Vector2 grid = m_index2grid(m_items.Count - 1);
        m_alignPos = m_gridPosition((int)grid.y, (int)grid.x) * -1;
        Vector2 range = _viewSize - CellSize - Spacing;

        if (Horizontal && m_alignPos.x <= -range.x)
        {
            m_alignPos.x += range.x;
        }else{
            m_alignPos.x = _nowPosition.x;
        }
        if (Vertical &&  m_alignPos.y >= range.y)
        {
            m_alignPos.y -= range.y;
        }else{
            m_alignPos.y = _nowPosition.y;
        }
    }

    /// <summary>
    /// Scrolls at once, without animation, so the item's cell becomes the first visible one; the
    /// delta is the grid difference from the current first cell in local units, still clamped by
    /// m_updateItemPos.
    /// </summary>
    void m_showFrom(int index)
    {
        Vector2 grid = m_index2grid(index);
        grid = _nowGridStart - grid;
        Vector2 offset = new Vector2(grid.x * (CellSize.x + Spacing.x), -grid.y * (CellSize.y + Spacing.y));
        m_updateItemPos(offset);
    }

    /// <summary>
    /// Moves the first visible item forward by one; does nothing at the last item.
    /// </summary>
    public void ShowNext()
    {
        int index = m_index((int)_nowGridStart.y, (int)_nowGridStart.x);
        if(index >= m_items.Count - 1){
            return;
        }
        index++;
        m_showFrom(index);
    }

    /// <summary>
    /// Moves the first visible item back by one; does nothing at index 0.
    /// </summary>
    public void ShowPre()
    {
        int index = m_index((int)_nowGridStart.y, (int)_nowGridStart.x);
        if (index == 0)
        {
            return;
        }
        index--;
        m_showFrom(index);
    }

    public void ShowIndex(int index)
    {
        m_showFrom(index);
    }

    /// <summary>
    /// Calls OnRefresh for each visible item in the whole list, not only in the window.
    /// </summary>
    public void Refresh()
    {
        for (int er1 = 0; er1 < m_items.Count; er1++)
        {
            XScrollItemAgent item = m_items[er1];
            if (item.Visbale && OnRefresh != null)
            {
                OnRefresh(item);
            }
        }
    }
}
