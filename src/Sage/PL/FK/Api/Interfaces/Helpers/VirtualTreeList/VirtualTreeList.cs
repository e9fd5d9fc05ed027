namespace Sage.PL.FK.Api.Interfaces.Helpers.VirtualTreeList
{
    // Wirtualne drzewo FK; ekspander drzewa znaczników nie używa żadnego jego typu
}
