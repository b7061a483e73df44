/*
 * Sends an object's BrowserName to the global search. For objects whose DefaultNameIDS is
 * IDS_Terminal_Out, a trailing parenthesised number is cut off first, together with the space
 * before it. A null or non-ObjectVM parameter returns false without searching.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using System.Windows;

namespace SafePLC.Core.Commands
{
    class GlobalSearchCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            var aObj = parameter as ObjectVM;
            // check for null no invocation
            if (aObj == null) return false;


            //tried to hadle the output-terminal-display name with number
            string txt = aObj.BrowserName;
            if (aObj.DefaultNameIDS == "IDS_Terminal_Out")
            {
                if (txt.Substring(txt.Length - 1) == ")")
                {
                    int x = 0;
                    // Only the character just before ')' is tested as a number; for "Out (12)" the
                    // text "2" is parsed.
                    string num = txt.Substring(txt.Length - 2);
                    num = num.Remove(num.Length - 1, 1);
                    bool res = int.TryParse(num, out x);

                    if (res)
                    {
                        try
                        {
                            // Example: "Out (3)" becomes "Out (" here, then the '(' and the space
                            // are removed to give "Out". Without any '(', this loop shortens txt
                            // until Substring throws on an empty string; the catch swallows that,
                            // and the search runs with the text that remains.
                            while (txt.Substring(txt.Length - 1) != "(")
                            {
                                txt = txt.Remove(txt.Length - 1, 1);
                            }
                            if (txt.Substring(txt.Length - 1) == "(")
                            {
                                txt = txt.Remove(txt.Length - 1, 1);
                            }
                            if (txt.Substring(txt.Length - 1) == " ")
                            {
                                txt = txt.Remove(txt.Length - 1, 1);
                            }
                        }
                        catch (System.Exception)
                        {

                        }


                    }
                }
            }
            MainVM.GlobalSearchVM.findSearchedText(txt);
            return true;
        }
    }
}
