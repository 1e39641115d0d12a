/*
 * Stores each finished round as a Play row in a local SQLite table and answers the statistics
 * screen's queries over it. The constructor opens or creates the database file at the path
 * DataManager supplies and makes sure the table exists, so later calls can rely on it. Every query
 * uses the same filter rule: a difficulty of -1 matches all difficulties, and any other value
 * matches only that one.
 */
using System.Collections.Generic;
using UnityEngine;
using SQLite4Unity3d;
using System.IO;
using System.Linq;

public class DataService
{
    private SQLiteConnection _connection;

    public DataService()
    {
        string databasePath = DataManager.GetDatabsePath();

        _connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);

        _connection.CreateTable<Play>();
    }

    public void CreateDB()
    {
        // Dropping and recreating the table removes every stored play.
        _connection.DropTable<Play>();
        _connection.CreateTable<Play>();
    }

    public void AddPlay(int level, int difficulty, float size, float time, bool won)
    {
        Play play = new Play
        {
            Level = level,
            Difficulty = difficulty,
            Size = size,
            Time = time,
            Won = won
        };

        // Id is left unset, and the AutoIncrement primary key makes the database assign it on
        // insert. Ids therefore grow with insertion order, which GetHistory relies on.
        _connection.Insert(play);
    }

    public void Clear()
    {
        _connection.DropTable<Play>();
        _connection.CreateTable<Play>();
    }

    public List<Play> GetHistory(int difficulty, int count)
    {
        // Sorting by Id descending puts the newest plays first, so a count of 10 gives the ten
        // most recent.
        return _connection.Table<Play>()
                        .Where(v => v.Difficulty == difficulty || difficulty == -1)
                        .OrderByDescending(v => v.Id)
                        .Take(count)
                        .ToList();
    }

    public List<Play> GetFastest(int difficulty, int count)
    {
        // Only won plays with a positive time are ranked. Ascending time puts the quickest first.
        return _connection.Table<Play>()
                        .Where(v => v.Time > 0 && v.Won && (v.Difficulty == difficulty || difficulty == -1))
                        .OrderBy(v => v.Time)
                        .Take(count)
                        .ToList();
    }

    public List<Play> GetTallest(int difficulty, int count)
    {
        return _connection.Table<Play>()
                        .Where(v => v.Won && (v.Difficulty == difficulty || difficulty == -1))
                        .OrderByDescending(v => v.Size)
                        .Take(count)
                        .ToList();
    }

    public List<Play> GetSmallest(int difficulty, int count)
    {
        return _connection.Table<Play>()
                        .Where(v => v.Won && (v.Difficulty == difficulty || difficulty == -1))
                        .OrderBy(v => v.Size)
                        .Take(count)
                        .ToList();
    }
}
