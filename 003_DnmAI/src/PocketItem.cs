/*
 * Holds a fixed number of skill slots in which 0 marks an empty slot. PutAt clears any slot
 * already holding the same ID before writing, so a nonzero ID placed through it sits in one slot
 * only. The other methods read, clear or search slots by index or ID, and use -1 for out of range
 * or not found. Clone rebuilds a new list slot by slot through PutAt.
 */
using System.Collections.Generic;
using DivinaMProtocol;

public class PocketItem
{
    private List<int> skillList;

    public PocketItem(int maxNum)
    {
        // The list is filled with maxNum zeros so that indexes 0 to maxNum-1 are valid, because
        // capacity alone would leave Count at 0.
        skillList = new List<int>(maxNum);
        for (int i = 0; i < maxNum; i++)
        {
            skillList.Add(0);
        }
    }

    public bool IsEmpty
    {
        get
        {
            for (int i = 0, len = skillList.Count; i < len; i++)
            {
                if (skillList[i] != 0)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public List<int> SkillList
    {
        get { return skillList; }
    }

    public List<int> ListMedicinalFullIDs()
    {
        var result = new List<int>();
        int collectionId = 71;
        foreach (int item in skillList)
        {
            if (item <= 0)
            {
                continue;
            }
            // IDs with no medicinal data are skipped, so the result can be shorter than the number
            // of filled slots.
            MEDICINAL medicinal = ModuleBase<ItemModule>.Instance.GetMedicinalData(item);
            if (medicinal == null)
            {
                continue;
            }
            result.Add(ConstDataUtil.HalfToFull(medicinal.n_ID, collectionId));
        }
        return result;
    }

    public bool PutAt(int skill, int pos)
    {
        if (pos < 0 || pos >= skillList.Count)
        {
            return false;
        }

        // With slots [5,0,0], PutAt(5,2) clears slot 0 and then writes slot 2, giving [0,0,5].
        // Putting 0 matches the first empty slot, so nothing changes there.
        int dupPos = FindItemPos(skill);
        if (dupPos != -1)
        {
            CleanAt(dupPos);
        }
        skillList[pos] = skill;

        return true;
    }

    public void CleanAll()
    {
        for (int i = 0, len = skillList.Count; i < len; i++)
        {
            skillList[i] = 0;
        }
    }

    public bool CleanAt(int pos)
    {
        if (pos < 0 || pos >= skillList.Count)
        {
            return false;
        }

        skillList[pos] = 0;
        return true;
    }

    public int FindItemID(int pos)
    {
        if (pos < 0 || pos >= skillList.Count)
        {
            return -1;
        }

        return skillList[pos];
    }

    public int FindItemPos(int skill)
    {
        for (int i = 0, len = skillList.Count; i < len; i++)
        {
            if (skillList[i] == skill)
            {
                return i;
            }
        }

        return -1;
    }

    public bool ContainItem(int skill)
    {
        // Zero and negative IDs report false, even though FindItemPos(0) would match any empty
        // slot.
        if (skill <= 0)
        {
            return false;
        }

        return FindItemPos(skill) != -1;
    }

    public PocketItem Clone()
    {
        int num = skillList.Count;
        PocketItem pocketItem = new PocketItem(num);
        for (int i = 0; i < num; i++)
        {
            // The clone starts all zeros and gets its own list, so changing it leaves the source
            // slots alone.
            pocketItem.PutAt(skillList[i], i);
        }
        return pocketItem;
    }
}
