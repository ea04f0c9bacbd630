namespace Silver.Models.EditModel.Solution;

/// <summary>An external sign-in provider (Google, Microsoft) of a solution.</summary>
public class OAuth2Authentication
{
    public string Provider { get; set; }
    public string ClientId { get; set; }
    public string ClientSecret { get; set; }
    public string ReturnUrl { get; set; }
    public OAuth2ButtonStyle ButtonStyle { get; set; } = new();
}

/// <summary>How the sign-in button of a provider looks.</summary>
public class OAuth2ButtonStyle
{
    public string ButtonClass { get; set; }
    public string ButtonText { get; set; }
    public string Icon { get; set; } = "";
    public bool IconFirst { get; set; } = true;
    public bool IconOnly { get; set; }
}
