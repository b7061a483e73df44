/*
 * Declares a lookup that returns text for a given ID string.
 */
namespace LORRITORMergeTool {
    public interface IESIMergeLocalizaion {
        string getText(string IDS_string);
    }
}
