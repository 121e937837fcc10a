using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using CALNEVEL;

// When testing out a new game type or something I used this class to quickly pool lists for my level data.
// This means the caller never has to worry about creating or maintaining the list, they get it from the cache and return it later to reuse it.
// Each type (each time this class is used with a different type) will create an internal static list.
public static class ListCache<T>
{
    //******************************************************************************************INSPECTOR

    #region properties

    //******************************************************************************************EVENTS

    //******************************************************************************************PUBLIC INT
    public static int ReservedCount => ReservedLists.Count;
    public static int TotalCount => ReservedLists.Count + AvailableLists.Count;

    //******************************************************************************************PUBLIC GAMEOBJECT

    //******************************************************************************************PUBLIC TRANSFORM

    //******************************************************************************************PUBLIC OTHER

    //******************************************************************************************PUBLIC 

    //******************************************************************************************PRIVATE INT

    //******************************************************************************************PRIVATE GAMEOBJECT

    //******************************************************************************************PRIVATE TRANSFORM

    //******************************************************************************************PRIVATE STRING
    private static string Log = string.Empty;

    //******************************************************************************************PRIVATE OTHER
    static List<List<T>> AvailableLists;
    static List<List<T>> ReservedLists;

    //******************************************************************************************PRIVATE 

    #endregion properties

    //******************************************************************************************METHODS

    //******************************************************************************************OVERRIDES

    //******************************************************************************************STATIC
    public static void Init(int CacheCap, int ElementsCap)
    {
        // Must run before GetList, RestoreList or Reset, because both lists stay null until then.
        // Calling it again drops track of any lists still reserved.
        AvailableLists = new List<List<T>>(CacheCap);

        for (int i = 0; i < CacheCap; ++i)
        {
            var newList = new List<T>(ElementsCap);

            AvailableLists.Add(newList);
        }

        ReservedLists = new List<List<T>>(CacheCap);
    }

    public static List<T> GetList()
    {
        List<T> reserve;

        if (AvailableLists.Count > 0)
        {
            reserve = AvailableLists.Dequeue();

            if (reserve.Count > 0)
            {
                reserve.Clear();
            }
        }
        else
        {
            // A list made here has no preset capacity. It joins the pool when restored, so the
            // pool can grow past CacheCap.
            reserve = new List<T>();
        }

        ReservedLists.Add(reserve);

        return reserve;
    }

    public static void RestoreList(List<T> Value)
    {
        // Membership is not checked. Restoring the same list twice puts it in the pool twice, and
        // two later GetList calls can then receive the same list.
        if (Value != null)
        {
            Value.Clear();
            AvailableLists.Add(Value);
            ReservedLists.Remove(Value);
        }
    }

    public static int GetApproxUsedSize()
    {
        int ret;

        int approxElmCount = 0;

        // Counts elements, not capacity, so the preallocated space is not included. For example, 3
        // reserved Vector3 lists of 100 elements give 300 * 12 = 3600 bytes.
        int approxElmSize = Marshal.SizeOf(typeof(T));

        int listCount = ReservedLists.Count;

        for (int i = 0; i < listCount; ++i)
        {
            var _list = ReservedLists[i];

            approxElmCount += _list.Count;
        }

        ret = approxElmCount * approxElmSize;

        return ret;
    }

    public static void Reset()
    {
        //lets reset and put all the reserved lists back into the availlable
        for (int i = 0; i < ReservedLists.Count; ++i)
        {
            // Every reserved list comes back, including ones a caller still holds. Such a list can
            // be handed out again by GetList while that caller still uses it.
            var list = ReservedLists[i];
            list.Clear();
            AvailableLists.Add(list);
        }
        ReservedLists.Clear();
    }
}

/// <summary>
/// Init preallocates 64 lists of capacity 8192 per type. For Vector3 that is about 64 * 8192 * 12 =
/// 6,291,456 bytes.
/// </summary>
public static class TilemapCache //should be class ListCacheInstanceExample. made a gross copy for my style
{
    public static void Init()
    {
        ListCache<Vector2>.Init(64, 8192);
        ListCache<Vector3>.Init(64, 8192);
        ListCache<int>.Init(64, 8192);

        UpdateMemoryUsageUI();
    }

    public static void Reset()
    {
        ListCache<Vector2>.Reset();
        ListCache<Vector3>.Reset();
        ListCache<int>.Reset();
    }

    static void UpdateMemoryUsageUI()
    {
        int util = ListCache<Vector2>.GetApproxUsedSize() + ListCache<Vector3>.GetApproxUsedSize() + ListCache<int>.GetApproxUsedSize();
        // Shows reserved out of total across all three types, for example "(3/192)" right after
        // Init with three lists taken.
        string utilString = "(" + (ListCache<Vector2>.ReservedCount + ListCache<Vector3>.ReservedCount + ListCache<int>.ReservedCount).ToString() + "/" +
            (ListCache<Vector2>.TotalCount + ListCache<Vector3>.TotalCount + ListCache<int>.TotalCount).ToString() + ")";
        CALNEVEL.ScreenLabelOverlay.TilemapCacheSize = MiscUtils.GetSizeText(util) + " " + utilString;
    }

    public static List<Vector2> GetUVList()
    {
        var ret = ListCache<Vector2>.GetList();

        UpdateMemoryUsageUI();

        return ret;
    }

    public static List<Vector3> GetVertexList()
    {
        var ret = ListCache<Vector3>.GetList();

        UpdateMemoryUsageUI();

        return ret;
    }

    public static List<int> GetIndexList()
    {
        var ret = ListCache<int>.GetList();

        UpdateMemoryUsageUI();

        return ret;
    }

    public static void RestoreUVList(ref List<Vector2> Value)
    {
        ListCache<Vector2>.RestoreList(Value);
        // The caller's reference is nulled so it cannot keep writing into a list that is now back
        // in the pool.
        Value = null;

        UpdateMemoryUsageUI();
    }

    public static void RestoreVertexList(ref List<Vector3> Value)
    {
        ListCache<Vector3>.RestoreList(Value);
        Value = null;

        UpdateMemoryUsageUI();
    }

    public static void RestoreIndexList(ref List<int> Value)
    {
        ListCache<int>.RestoreList(Value);
        Value = null;

        UpdateMemoryUsageUI();
    }
}
