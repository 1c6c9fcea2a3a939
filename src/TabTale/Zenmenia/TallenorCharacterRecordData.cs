namespace TabTale.Zenmenia
{
    using System.Collections.Generic;

    /// <summary>
    /// A character's saved clothes, kept as JSON in GameRecordStateModel.
    /// </summary>
    public class TallenorCharacterRecordData
    {
        public GameCharacterTypes selfCharacterType;
        public List<string> clothRecordList;

        public string ToJsonString()
        {
            return LitJson.JsonMapper.ToJson(this);
        }
    }
}
