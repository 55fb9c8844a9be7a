/// <summary>
/// A blade uses an ability (message id 400). mAbilityType says which: 0 the spirit, 1 the
/// blade's ability slot (mAbility then carries the blade type), or an SST switch (mAbility then
/// carries the Ability.AbilityType).
/// </summary>
public class ActivateAbilityMessage : NetworkMessageBase
{
    public enum ABILITYTYPE
    {
        INVALID = -1,
        SPIRIT = 0,
        ABILITY = 1,
        SSTLAYERABILITY = 2,
        SSTDRIVERABILITY = 3
    }

    public int mBladeId;
    public int mAbilityType;
    public int mAbility;

    public ActivateAbilityMessage() { }

    public ActivateAbilityMessage(int bladeId, int abilityType, int ability)
    {
        mBladeId = bladeId;
        mAbilityType = abilityType;
        mAbility = ability;
    }

    public override NetworkMessageBase CreateMessageInstance()
    {
        return new ActivateAbilityMessage();
    }

    public override int GetDataSize()
    {
        return IntSize() * 3;
    }

    public override void WriteData(byte[] data, ref int offset)
    {
        WriteInt(mBladeId, data, ref offset);
        WriteInt(mAbilityType, data, ref offset);
        WriteInt(mAbility, data, ref offset);
    }

    public override void ReadData(byte[] data, ref int offset)
    {
        mBladeId = ReadInt(data, ref offset);
        mAbilityType = ReadInt(data, ref offset);
        mAbility = ReadInt(data, ref offset);
    }
}
