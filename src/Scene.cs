/*
 * Runs a tile map's fog of war, the monster groups and areas set on it, the movement agents
 * walking roles across it, and random monster encounters while a player walks. GroundData is built
 * from a SceneConfig and must get Init before its fog arrays exist. Init opens the saved fog
 * tiles, then the tiles of visible event groups, and shuffles each group's tiles for later random
 * picks. Each newly opened tile widens the ViewRect border and is reported to the config.
 * SceneMonsterManager reads GroundData's area lookup on each step to decide whether an encounter
 * happens and which monsters it holds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Integer rectangle whose max edges are inclusive: x=3, width=4 covers x from 3 to 6.
/// </summary>
public class SimpleRect
{
    public int x;
    public int y;
    public int width;
    public int height;

    public SimpleRect(int x, int y, int w, int h)
    {
        this.x = x;
        this.y = y;
        width = w;
        height = h;
    }
    /// <summary>
    /// Setting xMin moves the left edge and keeps xMax fixed: from x=3, width=4, setting xMin=1
    /// gives width 6, and xMax stays 6.
    /// </summary>
    public int xMin
    {
        get { return x; }
        set
        {
            width += x - value;
            x = value;
        }
    }
    public int yMin
    {
        get { return y; }
        set
        {
            height += y - value;
            y = value;
        }
    }
    public int xMax
    {
        get { return x + width - 1; }
        set { width = value + 1 - x; }
    }
    public int yMax
    {
        get { return y + height - 1; }
        set { height = value + 1 - y; }
    }

    /// <summary>
    /// A width of 0 still counts as valid, but then xMax is x-1, so Contains finds no point.
    /// </summary>
    public bool isValid
    {
        get { return width >= 0 && height >= 0;}
    }

    public bool Contains(int x, int y)
    {
        return isValid && x >= xMin && x <= xMax && y >= yMin && y <= yMax;
    }

    public bool Contains(Vector2 p)
    {
        return Contains((int)p.x,(int)p.y);
    }
}
public class GroundData
{
    #region Action
    public delegate bool CheckPointAction(GroundPoint p);
    public delegate void GroundAction(GroundPoint p);
    public event GroundAction OnDisperseFog;
    public delegate bool GroundActionBool(GroundPoint p);

    #endregion
    #region private

    /// <summary>
    /// Indexed [x, y]; true means the tile's fog is open. Null until Init runs.
    /// </summary>
    public bool[,] visibleArea;
    private int width;
    private int height;
    private float tileWidth;
    private string mapName;
    private List<EventGroup> eventGroups;
    private Vector2 groundSize;

    /// <summary>
    /// One shuffled list of tile indexes per event group, in the same order as eventGroups; filled
    /// by initEventGroup.
    /// </summary>
    List<List<int>> GroupPoints = new List<List<int>>();
    #endregion

    #region interface
    public GroundData(int width, int height, float tileWidth, SceneConfig sconfig)
    {
        this.width = width;
        this.height = height;
        this.tileWidth = tileWidth;
        this.mapName = mapName;
        if (sconfig != null)
        {
            m_config = sconfig;
            eventGroups = m_config.eventGroupList;
        }
        TileCount = width * height;
        groundSize = new Vector2(width, height) * tileWidth;
    }
    /// <summary>
    /// Returns false without a config, on a second call, or when anything throws. m_bInited is set
    /// first, so a call after a throwing Init also returns false.
    /// </summary>
    public bool Init()
    {
        if (m_config == null)
        {
            return false;
        }
        if (m_bInited)
        {
            return false;
        }
        try
        {
            m_bInited = true;
            visibleArea = new bool[width, height];
            leftFogCount = width * height;
            int[] idsFog = m_config.FogIndexs;
            if (idsFog != null && idsFog.Length > 0)
            {
                // A leading -1 in the saved fog list means the whole map is already open.
                if (idsFog[0] == -1)//not fog
                {
                    leftFogCount = 0;
                    for (int x = 0; x < width; x++)
                    {
                        for (int y = 0; y < height; y++)
                        {
                            visibleArea[x, y] = true;
                        }
                    } 
                    ViewExent(0,0);
		            ViewExent(width, height);
                }
                else
                {
                    for (int i = 0; i < idsFog.Length; i++)
                    {
                        // Saved tiles are marked directly instead of through m_disperseFog, so no
                        // per-tile DisperseFog index reaches the config; only the final -1 is sent
                        // when nothing is left.
                        GroundPoint texentPos = Index2Grid(idsFog[i]);
                        if (!visibleArea[texentPos.x, texentPos.y])
                        {
                            visibleArea[texentPos.x, texentPos.y] = true;
                            ViewExent(texentPos.x, texentPos.y);
                            leftFogCount--;
                        }
                    }
                    if (leftFogCount <= 0)
                    {
                        m_config.DisperseFog(-1);
                    }
                }
            }
            // Runs after the saved fog so that visible groups open only the tiles that are still
            // fogged.
            initEventGroup();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Collects every tile of each group's rectangles; a tile shared by two rectangles is added
    /// twice. Tiles of visible groups are opened as they are collected.
    /// </summary>
    private void initEventGroup()
    {
        for (int i = 0; i < eventGroups.Count; i++)
        {
            EventGroup evg = eventGroups[i];
            List<int> gpList = new List<int>();
            GroupPoints.Add(gpList);
            for (int j = 0; j < evg.areas.Count; j++)
            {
                SimpleRect rct = evg.areas[j];
                for (int x = rct.xMin; x <= rct.xMax; x++)
                {
                    for (int y = rct.yMin; y <= rct.yMax; y++)
                    {
                        if (evg.visible)
                        {
                            m_disperseFog(x, y);
                        }
                        gpList.Add(Grid2Index(x, y));
                    }
                }
            }

            // Swaps each position with a randomly chosen later one, so RandomPoint's first-match
            // scan does not always start at the group's top-left tile. The shuffle happens once,
            // so the order stays fixed for the map's lifetime.
            for (int i1 = 0; i1 < gpList.Count - 2; i1++)
            {
                int next = UnityEngine.Random.Range(i1 + 1, gpList.Count - 1);
                //交换两个变量的值 
                var t = gpList[i1]; gpList[i1] = gpList[next]; gpList[next] = t;
            }
        }
    }

    /// <summary>
    /// Scans the group's shuffled tiles and returns the first that passes check. randomPos is (0,0)
    /// on every false return.
    /// </summary>
    public bool RandomPoint(int group, CheckPointAction check, out GroundPoint randomPos)
    {
        randomPos = new GroundPoint(0, 0);
        if (check == null)
        {
            return false;
        }
        
        if(group < 0 || group >= GroupPoints.Count)
        {
            return false;
        }
        List<int> gpList = GroupPoints[group];
        for (int i = 0; i < gpList.Count; i++)
        {
            GroundPoint p = Index2Grid(gpList[i]);
            if (check(p))
            {
                randomPos = p;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 判断rc矩形内是否存在已开雾点
    /// </summary>
    public bool isVisible(SimpleRect rc)
    {
        // Indexes visibleArea directly without bounds checks, so rc must lie inside the map.
        for (int x = rc.xMin; x <= rc.xMax; x++)
        {
            for (int y = rc.yMin; y <= rc.yMax; y++)
            {
                if (visibleArea[x, y])
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool isVisible(GroundPoint p)
    {
        return isVisible(p.x, p.y);
    }
    public bool isVisible(int x, int y)
    {
        if (!isValidGrid(x, y))
        {
            return false;
        }
        return visibleArea[x, y];
    }
    public bool isValidGrid(GroundPoint p)
    {
        return p != null && isValidGrid(p.x, p.y);
    }
    public bool isValidGrid(int x, int y)
    {
        return x >= 0 && y >= 0 && x < width && y < height;
    }
    public Vector3 Grid2Pos(GroundPoint point)
    {
        // Gives the tile centre: with tileWidth 2, tile (3,2) maps to (7,5,0).
        return new Vector3((point.x + 0.5f) * tileWidth, (point.y + 0.5f) * tileWidth, 0);
    }
    public GroundPoint Pos2Grid(Vector3 pos)
    {
        // The int cast truncates toward zero, so a position of -0.5 maps to column 0, not -1.
        return new GroundPoint((int)(pos.x / tileWidth), (int)(pos.y / tileWidth));
    }

    public int Grid2Index(int x, int y)
    {
        // Row-major: with width 10, tile (3,2) is index 23, and Index2Grid(23) gives (3,2) back.
        return y * width + x;
    }
    public int Grid2Index(GroundPoint point)
    {
        return Grid2Index(point.x, point.y);
    }
    public GroundPoint Index2Grid(int index)
    {
        return new GroundPoint(index % width, index / width);
    }
    public long FogLeft { get { return leftFogCount; } }
    public long TileCount { get; private set; }

    public struct AreaInfo
    {
        public int id;
        public int minMonsterCount;
        public int maxMonsterCount;
    }


    /// <summary>
    /// Counts tiles still in fog; Init sets it to width*height before any tile is opened.
    /// </summary>
    private long leftFogCount = 9999999L;
    private SceneConfig m_config;
    private bool m_bInited;

    private SimpleRect m_border;//边界
    public SimpleRect ViewRect { get { return m_border; } }

    /// <summary>
    /// Grows m_border to hold a box 2 tiles wide and 5 tall on each side of (x, y), clamped to 2
    /// tiles outside groundSize. For (10,10) the box spans x 8..12 and y 5..15. The first call
    /// creates the border with exactly this box; later calls only push edges outward.
    /// </summary>
    private void ViewExent(int x, int y)
    {
        int radius_x = 2;
        int radius_y = 5;
        
        int left = x - radius_x;///边界延后点场景更好
        int right = x + radius_x;
        int top = y - radius_y;
        int buttom = y + radius_y;
        if (left < -2)
        {
            left = -2;
        }
        if (right > groundSize.x + 2)
        {
            right = (int)groundSize.x + 2;
        }

        if (top < -2)
        {
            top = -2;
        }
        if (buttom > groundSize.y + 2)
        {
            buttom = (int)groundSize.y + 2;
        }
        if (m_border == null)
        {
            m_border = new SimpleRect(left, top, radius_x * 2 + 1, radius_y * 2 + 1);
        }
        else
        {
            if (m_border.xMin > left)
            {
                m_border.xMin = left;
            }
            if (m_border.xMax < right)
            {
                m_border.xMax = right;
            }

            if (m_border.yMin > top)
            {
                m_border.yMin = top;
            }
            if (m_border.yMax < buttom)
            {
                m_border.yMax = buttom;
            }
        }
    }
    #region  disper
    /// <summary>
    /// 开雾，并返回是否需要发送检查消息
    /// </summary>
    private bool m_disperseFog(int x, int y)
    {
        if (leftFogCount <= 0)
        {
            return false;
        }
        if (!isValidGrid(x, y))
        {
            return false;
        }
        if (visibleArea[x, y])
        {
            return false;
        }
        visibleArea[x, y] = true;
        ViewExent(x, y);
        leftFogCount--;
        if (m_config != null)
        {
            if (leftFogCount <= 0)
            {
                m_config.DisperseFog(-1);
            }
            else
            {
                int index = Grid2Index(x, y);
                m_config.DisperseFog(index);
            }
        }
        return true;

    }
    public void DisperseFog(int x, int y)
    {
        // OnDisperseFog fires only for tiles that were really opened, not for repeated or
        // out-of-map requests.
        if (m_disperseFog(x, y)) if (OnDisperseFog != null) OnDisperseFog(new GroundPoint(x, y));
    }
    public void DisperseFog(GroundPoint p)
    {
        DisperseFog(p.x, p.y);
    }
    /// <summary>
    /// 开雾一定矩形内的点
    /// </summary>
    public void DisperseFogRect(SimpleRect rc)
    {
        for (int x = rc.xMin; x <= rc.xMax; x++)
        {
            for (int y = rc.yMin; y <= rc.yMax; y++)
            {
                DisperseFog(x, y);
            }
        }
    }
   

    public void DisperseFogAround(GroundPoint p)
    {
        DisperseFogAround(p, 1);
    }
    /// <summary>
    /// Opens the tiles TraverseAround visits around p, which includes p itself.
    /// </summary>
    public void DisperseFogAround(GroundPoint p, int dis)
    {
        TraverseAround(p, dis, delegate(GroundPoint newp)
        {
            DisperseFog(newp);
            return true;
        });
    }
    #endregion
    public bool TraverseAround(GroundPoint p, GroundActionBool act)
    {
        return TraverseAround(p, 1, act);
    }
    /// <summary>
    /// For each step from 1 to dis, visits the 9 offsets made from -step, 0 and +step on each axis.
    /// The centre is visited only at step 1, so dis=2 gives 9 + 8 points, not the full 5x5 square.
    /// Points off the map are skipped. It stops and returns false as soon as act returns false.
    /// </summary>
    public bool TraverseAround(GroundPoint p, int dis, GroundActionBool act)
    {
        if (act == null || p == null || dis < 1)
        {
            return false;
        }
        int[] dirs = new int[] { -1, 0, 1 };
        GroundPoint np = null;
        for (int step = 1; step <= dis; step++)//视野从1开始
        {
            for (int i = 0; i < dirs.Length; i++)
            {
                for (int j = 0; j < dirs.Length; j++)//同时检查更远点
                {
                    int x = dirs[i] * step;
                    int y = dirs[j] * step;
                    if (step > 1 && x == 0 && y == 0)
                    {
                        continue;
                    }
                    np = new GroundPoint(x + p.x, y + p.y);
                    if (isValidGrid(np) && !act(np))
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }


    public AreaInfo GetAreaInfoAtPoint(GroundPoint gp)
    {
        AreaInfo ai = new AreaInfo
        {
            id = -1
        };
        
        // The break leaves only the area loop, so when groups overlap at gp, the values of the
        // last matching group remain. GetAreaIDAtPoint returns the first matching group instead.
        for (int i = 0; i < eventGroups.Count; i++)
        {
            EventGroup evg = eventGroups[i];
            for (int j = 0; j < evg.areas.Count; j++)
            {
                SimpleRect rct = evg.areas[j];
                if (gp.x >= rct.xMin && gp.x <= rct.xMax &&
                    gp.y >= rct.yMin && gp.y <= rct.yMax)
                {
                    ai.id = i;
                    ai.minMonsterCount = evg.minMonsterCount;
                    ai.maxMonsterCount = evg.maxMonsterCount;
                    break;
                }
            }
        }
        return ai;
    }

    public int GetAreaIDAtPoint(GroundPoint gp)
    {
        for (int i = 0; i < eventGroups.Count; i++)
        {
            EventGroup evg = eventGroups[i];
            for (int j = 0; j < evg.areas.Count; j++)
            {
                SimpleRect rct = evg.areas[j];
                if (gp.x >= rct.xMin && gp.x <= rct.xMax &&
                    gp.y >= rct.yMin && gp.y <= rct.yMax)
                {
                    return i;
                }
            }
        }
        return -1;
    }
    #endregion

}
/// <summary>
/// Holds at most one MoveAgent per role and advances all of them each frame.
/// </summary>
public class MoveAgentManager
{
    List<MoveAgent> _moveRoles = new List<MoveAgent>();
    public MoveAgentManager()
    {
    }
    /// <summary>
    /// A role that is already moving has its old agent stopped with no callback and dropped before
    /// the new one is made. Returns the new agent's ID, or -1 when it cannot move.
    /// </summary>
    public int Add(XueYuWorld s, Role role, GroundPoint target, Action<Vector3> onMoveEnd, Action<Vector3> onMoveBreak, GroundData.GroundActionBool onPosition, Action<Vector3> onMoveUpdate, int around = 0)
    {
        for (int i = 0; i < _moveRoles.Count;i++ )
        {
            MoveAgent agentCur = _moveRoles[i];
            if (agentCur.role == role)
            {
                agentCur.Stop(null);
                _moveRoles.RemoveAt(i);
                break;
            }
        }
        MoveAgent newAgent = new MoveAgent(s, role, target, onMoveEnd, onMoveBreak, onPosition, onMoveUpdate,around);
        if (newAgent.CanMove)
        {
            _moveRoles.Add(newAgent);
            return newAgent.ID;
        }
        return -1;
    }
    public void Update(float time)
    {
        // Walks backwards so removing a finished agent does not skip the next one.
        for (int i = _moveRoles.Count - 1; i >= 0; i--)
        {
            MoveAgent agentCur = _moveRoles[i];
            if (!agentCur.Move(time))
            {
                _moveRoles.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Drops every agent without calling Stop, so no stop callbacks run.
    /// </summary>
    public void Reset()
    {
        _moveRoles.Clear();
    }

    public void Pause(int id)
    {
        for (int i = _moveRoles.Count - 1; i >= 0; i--)
        {
            MoveAgent role = _moveRoles[i];
            if (role.ID == id)
            {
                role.Pause();
                return;
            }
        }
    }
    public void Resume(int id)
    {
        for (int i = _moveRoles.Count - 1; i >= 0; i--)
        {
            MoveAgent role = _moveRoles[i];
            if (role.ID == id)
            {
                role.Resume();
                return;
            }
        }
    }
    /// <summary>
    /// Leaves the agent in the list; it is removed only when a later Update gets false from its
    /// Move.
    /// </summary>
    public void Stop(int id,Action<Vector3> callback = null)
    {
        for (int i = _moveRoles.Count - 1; i >= 0; i--)
        {
            MoveAgent role = _moveRoles[i];
            if (role.ID == id)
            {
                role.Stop(callback);
                return;
            }
        }
    }
}
public class SceneMonsterManager
{
    XueYuWorld m_scene;

    List<List<MonsterInfo>> m_monsterList;

    /// <summary>
    /// Each spawned monster takes the current value and moves it down, so ids within one manager
    /// never repeat.
    /// </summary>
    int m_sid = -1;//怪物id从-1开始递减

    int m_meetMonsterStepBase = 15;
    int m_meetStep = 10;
    int m_curStep;

    int m_cd;//连续战斗冷却
    public SceneMonsterManager(XueYuWorld scene)
    {
        m_scene = scene;
    }
    public bool Init(List<List<MonsterInfo>> monsList)
    {
        m_monsterList = monsList;
        return true;
    }

    public void AddStep(int s)
    {
        m_curStep += s;
    }
   
    /// <summary>
    /// Called once per player step; returns null when there is no encounter, otherwise the monsters
    /// met. Step and cooldown counters advance before the tile and area checks, so steps on
    /// occupied tiles or outside any area still count toward the next encounter.
    /// </summary>
    public Monster[] MoveStep(GroundPoint gp)
    {
        if (Player.Current.SceneEntity.RoleState == RoleState.Fight)
        {
            return null;
        }
        m_curStep++;
        m_cd--;

        Entity ett = m_scene.EntityManager.GetVisableEntity(gp);
        if (ett != null && ett != Player.Current.SceneEntity)
        {
            return null;
        }
        GroundData.AreaInfo areaInfo = m_scene.Ground.GetAreaInfoAtPoint(gp);
        if (areaInfo.id < 0)
        {
            return null;
        }
        if (m_curStep < m_meetStep || m_cd > 0)
        {
            return null;
        }
        //随机下一次遇怪的步数
        m_meetStep = (int)(m_meetMonsterStepBase * UnityEngine.Random.Range(0.7f, 1.2f));
        m_curStep = 0;
        //连续遇怪的冷却
        m_cd = 5;

        // The draw's own copy of the area's list: its pruning below leaves the world's list whole.
        List<MonsterInfo> listMInfo = new List<MonsterInfo>(m_monsterList[areaInfo.id]);
        if (listMInfo == null || listMInfo.Count == 0 || areaInfo.maxMonsterCount == 0)
        {
            return null;
        }
        //同种怪物 不同权重
        List<MonsterConfig> mConfigList = new List<MonsterConfig>();

        // Walks backwards and inserts at the front, so mConfigList stays index-aligned with
        // listMInfo; entries without a config are dropped from listMInfo at the same position.
        for (int i = listMInfo.Count - 1; i >= 0; i--)
        {
            MonsterConfig mc = Configs<MonsterConfigs, MonsterConfig>.Instance.Get(listMInfo[i].id);
            if (mc != null)
            {
                mConfigList.Insert(0, mc);
            }
            else
            {
                listMInfo.RemoveAt(i);
            }
        }

        // The first weighted draw picks only the race. The encounter then keeps only monsters of
        // that race.
        var mListArray = listMInfo.ToArray();
        WeightRandom<MonsterInfo> wr = new WeightRandom<MonsterInfo>(mListArray, delegate(MonsterInfo m)
            {
                return (double)m.Weight;
            });
        wr.Random();
        int index = wr.PickIndex;
        if (index < 0 || index >= mConfigList.Count)
        {
            return null;
        }

        RaceType raceType = mConfigList[index].Race;

        // Removes from both lists at the same index to keep them aligned for the count draws
        // below.
        for (int i = mConfigList.Count - 1; i >= 0; i--)
        {
            if (mConfigList[i].Race != raceType)
            {
                mConfigList.RemoveAt(i);
                listMInfo.RemoveAt(i);
            }
        }

        // Per-kind spawn counts, aligned with listMInfo and mConfigList.
        List<int> mCountList = new List<int>(new int[mConfigList.Count]);
        int count = UnityEngine.Random.Range(areaInfo.minMonsterCount, areaInfo.maxMonsterCount);
        
        mListArray = listMInfo.ToArray();
        wr = new WeightRandom<MonsterInfo>(mListArray, m => (double) m.Weight);

        List<Monster> mList = new List<Monster>();
        // Each pass draws one kind by weight. When that kind has reached its MaxCount, it is
        // removed from all three lists, the draw is rebuilt, and i-- repeats the pass. A count of
        // 5 with a kind capped at 2 can therefore still yield 5 monsters from the other kinds;
        // when no kinds are left, the loop ends with fewer.
        for (int i = 0; i < count; i++)
        {
            wr.Random();
            index = wr.PickIndex;
            int mCount = mCountList[index];
            mCount += 1;
            if (mCount <= listMInfo[index].MaxCount)
            {
                mCountList[index] = mCount;
                long level = PlayerBodyCore.Instance.Level;
                // Scales the player's level by 0.7 to 1, so level 20 gives 14 to 20. The result is
                // then raised to the kind's MinLevel and to at least 1.
                level = (long)(level * UnityEngine.Random.Range(0.7f, 1f));
                if (level < listMInfo[index].MinLevel)
                {
                    level = listMInfo[index].MinLevel;
                }
                if (level < 1)
                    level = 1;
                mList.Add(new Monster(m_sid--, mConfigList[index], level));
            }
            else
            {
                i--;
                listMInfo.RemoveAt(index);
                mConfigList.RemoveAt(index);
                mCountList.RemoveAt(index);
                if (mConfigList.Count == 0)
                {
                    break;
                }
                mListArray = listMInfo.ToArray();
                wr = new WeightRandom<MonsterInfo>(mListArray, m => (double)m.Weight);
            }
        }
        return mList.ToArray();
    }
}
