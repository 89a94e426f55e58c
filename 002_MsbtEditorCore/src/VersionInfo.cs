/*
 * Holds a major.minor.patch version with a source hash and formats it three ways. The short form
 * has no hash, the long form adds the hash cut to eight characters, and the full form adds the
 * whole hash.
 */
namespace MsbtEditor.Core;

public sealed class VersionInfo
{
    public required int Major { get; init; }
    
    public required int Minor { get; init; }
    
    public required int Patch { get; init; }
    
    public required string Hash { get; init; } = string.Empty;

    public string ShortHash 
    {
        get
        {
            // For example, a 40-character hash yields its first 8 characters, while a hash of 8
            // characters or fewer is returned unchanged.
            if (Hash.Length <= 8)
                return Hash;
            
            return Hash.Substring(0, 8);
        }
    }
    
    public override string ToString() => ToLongString();
    
    public string ToShortString() => $"{Major}.{Minor}.{Patch}";
    
    public string ToLongString()
    {
        // An empty hash drops the suffix, giving "1.2.3" rather than "1.2.3-".
        if (!string.IsNullOrEmpty(Hash))
            return $"{Major}.{Minor}.{Patch}-{ShortHash}";
        
        return $"{Major}.{Minor}.{Patch}";
    }
    
    public string ToFullString()
    {
        if (!string.IsNullOrEmpty(Hash))
            return $"{Major}.{Minor}.{Patch}-{Hash}";
        
        return $"{Major}.{Minor}.{Patch}";
    }
}
