/// <summary>
/// Receives what the keypad panel sends: single digits, whole codes, deletions and the confirm.
/// </summary>
public interface ICodeInterface
{
    void Clear();

    void Confirm();

    void Remove(int count);

    void Add(string code);

    void Enter(string code);
}
