using System;
using System.IO;
using System.Linq;
using System.Text;
using Ocr;
using Ocr.Parser;

namespace OcrExample
{
    /// <summary>
    /// Reads an 8-bit greyscale PGM image (binary P5), finds the math in it and prints the tokens,
    /// the AsciiMath and the solver input. Without an argument it reads the made image
    /// fraction.pgm (two rings over a bar over a ring).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "fraction.pgm");
            int width, height;
            byte[] grey = ReadPgm(File.ReadAllBytes(path), out width, out height);

            string tokens = string.Join(" ", new PageImage(grey, width, height).FindMath().Select(item => item.GetLabel()));
            Console.WriteLine("tokens:    " + tokens);
            Console.WriteLine("AsciiMath: " + NeighborFormatParser.AsciiMath(tokens));
            Console.WriteLine("input:     " + NeighborFormatParser.InputFormat(tokens));
        }

        // Header: "P5", width, height, maxval (at most 255), each after white space, with "#"
        // comments to the end of the line; one byte per pixel follows a single white-space byte.
        private static byte[] ReadPgm(byte[] file, out int width, out int height)
        {
            int position = 0;
            string[] fields = new string[4];
            for (int i = 0; i < fields.Length; i++)
            {
                while (char.IsWhiteSpace((char)file[position]) || file[position] == '#')
                {
                    if (file[position] == '#')
                        while (file[position] != '\n') position++;
                    position++;
                }
                var field = new StringBuilder();
                while (!char.IsWhiteSpace((char)file[position])) field.Append((char)file[position++]);
                fields[i] = field.ToString();
            }
            if (fields[0] != "P5" || int.Parse(fields[3]) > 255)
                throw new InvalidDataException("Not an 8-bit binary PGM (P5) image.");
            width = int.Parse(fields[1]);
            height = int.Parse(fields[2]);
            return file.Skip(position + 1).Take(width * height).ToArray();
        }
    }
}
