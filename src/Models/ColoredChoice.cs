/*
 * Pairs a menu label with the console color used to draw it.
 */
using System.Net.Http;

namespace ZenlaLor.Models;

public class ColoredChoice
{
    public ConsoleColor Color { get; set; }
    public string Choice { get; set; }

}
