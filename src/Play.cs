/*
 * Maps one recorded round to a row of the SQLite table. The attributes make Id an auto-assigned
 * primary key, the other properties become columns, and ToString prints every field.
 */
using SQLite4Unity3d;

public class Play
{
    public Play()
    {
    }

    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public float Size { get; set; }

    public float Time { get; set; }

    public int Level { get; set; }

    public int Difficulty { get; set; }

    public bool Won { get; set; }


    public override string ToString()
    {
        return string.Format("[Play: Id={0}, Level={1}, Difficulty={2},  Size={3}, Time={4}], Won={5}", Id, Level, Difficulty, Size, Time, Won);
    }
}
