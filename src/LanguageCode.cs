/// <summary>
/// Eight language codes, EN through PG, numbered 0 to 7 by order.
/// </summary>
public enum LanguageCode
{
    EN,
    FR,
    IT,
    DE,
    ES,
    RU,
    JP,
    PG
}
