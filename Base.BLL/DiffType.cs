 /*
  * Holds one solution type entry and formats it as comma-joined text, with or without its numeric
  * code.
  */
 namespace Base.BLL {
     public class DiffType {
         public int Id;
         public string TypeName = "";
         public string Note = "";

         public override string ToString() {
             return Id.ToString() + "," + TypeName + "," + Note;
         }

         public string ToStr() {
             return TypeName + "," + Note;
         }
     }
 }
