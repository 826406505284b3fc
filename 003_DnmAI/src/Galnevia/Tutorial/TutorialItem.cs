/*
 * Builds a tutorial entry from a TEACH row, reading its five need slots into NeedData.
 * TutorialModule sorts these items into its map, queue and current slot.
 */
namespace Galnevia.Tutorial
{
    using System.Collections.Generic;

    public class TutorialItem
    {
        public TEACH dataRef;
        public int id
        {
            get
            {
                // Returns -1 while no TEACH row is attached.
                return (dataRef != null) ? dataRef.n_ID : -1;
            }
        }
        public List<NeedData> needList;
        public int Status;

        public static TutorialItem Create(int id)
        {
            // The id passes through FullToHalf before the TEACH lookup; a missing row makes the
            // result null.
            id = ConstDataUtil.FullToHalf(id);
            TEACH constData = ConstDataUtil.GetRowData<TEACH>(ConstDataTables.TEACH, id);
            return Create(constData);
        }

        public static TutorialItem Create(TEACH constData)
        {
            if (constData == null)
            {
                return null;
            }
            TutorialItem item = new TutorialItem();
            item.dataRef = constData;
            item.needList = new List<NeedData>();
            // Slots 1 to 5 map to fields n_NEED_TYPE{i}, n_VALUE{i}_1 and n_VALUE{i}_2. A slot
            // with type 0 is left out; for example, slot 2 with type 3 gives NeedData{3,
            // n_VALUE2_1, n_VALUE2_2}.
            int needSlotCount = 5;
            for (int i = 1; i <= needSlotCount; i++)
            {
                int needType = constData.Field<int>(string.Format("n_NEED_TYPE{0}", i));
                if (needType != 0)
                {
                    NeedData data = new NeedData();
                    data.type = needType;
                    data.value1 = constData.Field<int>(string.Format("n_VALUE{0}_1", i));
                    data.value2 = constData.Field<int>(string.Format("n_VALUE{0}_2", i));
                    item.needList.Add(data);
                }
            }
            return item;
        }
    }
}
