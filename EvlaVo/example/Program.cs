/*
 * Prints the library's version, then each path getFiles returns for folder args[0] and filter
 * args[1], then has DirectoryCopy copy args[0] with its subfolders to args[2].
 */
using System;
using EvlaVo;

namespace EvlaVo.Example
{
    /// <summary>
    /// Example: EvlaVo.Example.exe folder filter destination
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            cMain lib = new cMain();
            Console.WriteLine(lib.getVersion());
            foreach (string file in lib.getFiles(args[0], args[1]))
            {
                Console.WriteLine(file);
            }
            lib.DirectoryCopy(args[0], args[2], true);
        }
    }
}
