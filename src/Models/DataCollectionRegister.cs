/*
 * Result of a registration call: a success flag, error message and Identify string.
 */
namespace ZenlaLor.Models;

public class DataCollectionRegister
{
    public bool Success { get; set; }
    public string ErrorMessage { get; set; }
    public string Identify { get; set; }
}
