namespace MonsterHandbook.Model
{
    /// <summary>Called with the id of a monster handbook entry that was (or can be) unlocked.</summary>
    public delegate void UnLock(int id);
}
