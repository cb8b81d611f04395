/*
 * Parses a pipe-separated line. One part sets only Text_GC, two parts set Key and use the second
 * part for both texts, three parts set each field, and any other count leaves every field null.
 */
namespace TopDownEditor
{
    public class Sign
    {
        public string Key;
        public string Text_GC;
        public string Text_PC;

        public Sign(string line)
        {
            string[] splitByPipe = line.Split('|');
            if (splitByPipe.Length == 1)
            {
                Text_GC = splitByPipe[0];
            }
            else if (splitByPipe.Length == 2)
            {
                Key = splitByPipe[0];
                Text_GC = splitByPipe[1];
                Text_PC = splitByPipe[1];
            }
            else if (splitByPipe.Length == 3)
            {
                Key = splitByPipe[0];
                Text_GC = splitByPipe[1];
                Text_PC = splitByPipe[2];
            }
        }
    }
}
