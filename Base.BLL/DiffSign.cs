/*
 * Builds a fixed table of solution types, each pairing a numeric code with a name and a note, and
 * looks entries up by code or by name. The constructor fills the list once. Every getter goes
 * through Value(int), a linear search that returns the first match or null. Each getter turns a
 * null into an empty string, so an unknown code yields "".
 */
using System.Collections.Generic;
 namespace Base.BLL {
     public class DiffSign {
         /// <summary>
         /// Public and mutable, so entries that callers add also take part in lookups. The codes
         /// are not contiguous (2 is followed by 8), so an Id is never a list index.
         /// </summary>
         public List<DiffType> DiffSignList = new List<DiffType>();
         public DiffSign() {
             // Order only matters if codes or names repeat, since Find returns the first matching
             // entry.
             DiffSignList.AddRange(new DiffType[]{new DiffType() { 
                 Id = 0, 
                 TypeName = "NONE", 
                 Note = "无解"
             }
             ,new DiffType() { 
                 Id = 1, 
                 TypeName = "FIXEDPOS", 
                 Note = "位置由Fix Position命令制定"
             }
             ,new DiffType() { 
                 Id = 2, 
                 TypeName = "FIXDHEIGHT", 
                 Note = "位置由Fix Height/Auto命令确定（暂不支持）"
             }
             ,new DiffType() { 
                 Id = 8, 
                 TypeName = "DOPPLER_VELOCITY", 
                 Note = "速度由即时多普勒信息导出"
             }
             ,new DiffType() { 
                 Id = 16, 
                 TypeName = "SINGLE", 
                 Note = "单点定位"
             }
             ,new DiffType() { 
                 Id = 17, 
                 TypeName = "PSRDIFF", 
                 Note = "伪距差分定位"
             }
             ,new DiffType() { 
                 Id = 18, 
                 TypeName = "SBAS", 
                 Note = "SBAS定位"
             }
             ,new DiffType() { 
                 Id = 32, 
                 TypeName = "L1_FLOAT", 
                 Note = "L1浮点解"
             }
             ,new DiffType() { 
                 Id = 33, 
                 TypeName = "IONOFREE_FLOAT", 
                 Note = "消电离层浮点解"
             }
             ,new DiffType() { 
                 Id = 34, 
                 TypeName = "NARROW_FLOAT", 
                 Note = "窄巷浮点解"
             }
             ,new DiffType() { 
                 Id = 48, 
                 TypeName = "L1_INT", 
                 Note = "L1固定解"
             }
             ,new DiffType() { 
                 Id = 49, 
                 TypeName = "WIDE_INT", 
                 Note = "宽巷固定解"
             }
             ,new DiffType() { 
                 Id = 50, 
                 TypeName = "NARROW_INT", 
                 Note = "窄巷固定解"
             }
});
         }
         //获得名称
         public string GetName(int index) {
             // For example, GetName(17) returns "PSRDIFF", while GetName(3) matches nothing and
             // returns "".
             DiffType dt = Value(index);
             if (dt == null) {
                 return "";
             }
             return dt.TypeName;
         }
         //获得值
         public string GetValue(int index) {
             DiffType dt = Value(index);
             if (dt == null) {
                 return "";
             }
             // Name and note only, without the code.
             return dt.ToStr();
         }
         public string GetValString(int index) {
             DiffType dt = Value(index);
             if (dt == null) {
                 return "";
             }
             // Code, name and note joined by commas. For example, code 16 gives "16,SINGLE,"
             // followed by its note.
             return dt.ToString();
         }
         //取值
         public DiffType Value(int index) {
             // Returns null when no entry has this code.
             return DiffSignList.Find(o => o.Id == index);
         }
         public DiffType Value(string name) {
             // Exact, case-sensitive comparison, so "single" does not find the SINGLE entry.
             return DiffSignList.Find(o => o.TypeName == name);
         }
     }
 }
