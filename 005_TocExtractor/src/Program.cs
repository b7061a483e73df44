/*
 * Declares the program's entry point, Main, whose body runs no statements.
 */
namespace TocExtractor {
    class Program {
        static void Main(string[] args) {
        }
    }
}
