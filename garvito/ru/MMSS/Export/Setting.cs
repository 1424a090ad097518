// The export session's Setting union that MMContext and Session.Start carry; no file declared it. Its
// branches are those 044's ExportSettingsHelper sets, each under the ESettingKey of its setting.
namespace garvito.ru.MMSS.Export
{
    using global::System;
    using global::System.Runtime.Serialization;
    using global::Ch.Elca.Iiop.Idl;
    using global::omg.org.CORBA;

    [Serializable]
    [IdlUnion]
    [RepositoryID("IDL:garvito.ru/MMSS/Export/Setting:1.0")]
    public struct Setting : IIdlEntity, ISerializable
    {
        private bool m_initalized;
        private ESettingKey m_discriminator;
        private object m_value;

        public bool IsInitalized { get { return m_initalized; } }
        public ESettingKey Discriminator { get { return m_discriminator; } }

        private Setting(SerializationInfo info, StreamingContext context)
        {
            m_initalized = info.GetBoolean("initalized");
            m_discriminator = (ESettingKey)info.GetValue("discriminator", typeof(ESettingKey));
            m_value = info.GetValue("value", typeof(object));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("initalized", m_initalized);
            info.AddValue("discriminator", m_discriminator);
            info.AddValue("value", m_value);
        }

        private void set(ESettingKey key, object value)
        {
            m_initalized = true;
            m_discriminator = key;
            m_value = value;
        }

        private T get<T>(ESettingKey key)
        {
            if (!m_initalized || m_discriminator != key)
                throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
            return (T)m_value;
        }

        public SNativeBLInfo GetNativeBLValue() { return get<SNativeBLInfo>(ESettingKey.NATIVE_BL_INFO); }
        public void SetNativeBL(SNativeBLInfo val) { set(ESettingKey.NATIVE_BL_INFO, val); }

        public long GetContainerValue() { return get<long>(ESettingKey.HOME_CONTAINER); }
        public void SetContainer(long val) { set(ESettingKey.HOME_CONTAINER, val); }

        public EOutputFormat GetFileFormatValue() { return get<EOutputFormat>(ESettingKey.FILE_FORMAT); }
        public void SetFileFormat(EOutputFormat val) { set(ESettingKey.FILE_FORMAT, val); }

        public long GetMaxFileSizeValue() { return get<long>(ESettingKey.MAX_FILE_SIZE); }
        public void SetMaxFileSize(long val) { set(ESettingKey.MAX_FILE_SIZE, val); }

        public int GetVideoCompressionValue() { return get<int>(ESettingKey.VIDEO_QUALITY); }
        public void SetVideoCompression(int val) { set(ESettingKey.VIDEO_QUALITY, val); }

        [return: StringValue, WideChar(false)]
        public string GetStartTimeValue() { return get<string>(ESettingKey.START_TIME); }
        public void SetStartTime([StringValue, WideChar(false)] string val) { set(ESettingKey.START_TIME, val); }

        [return: StringValue, WideChar(false)]
        public string GetEndTimeValue() { return get<string>(ESettingKey.END_TIME); }
        public void SetEndTime([StringValue, WideChar(false)] string val) { set(ESettingKey.END_TIME, val); }

        [return: StringValue, WideChar(false)]
        public string GetVideoCodecValue() { return get<string>(ESettingKey.VIDEO_CODEC); }
        public void SetVideoCodec([StringValue, WideChar(false)] string val) { set(ESettingKey.VIDEO_CODEC, val); }

        public EFrameFrequency GetFrameFrequencyValue() { return get<EFrameFrequency>(ESettingKey.FRAME_FREQUENCY); }
        public void SetFrameFrequency(EFrameFrequency val) { set(ESettingKey.FRAME_FREQUENCY, val); }

        public ViewArea GetCommentPlaceValue() { return get<ViewArea>(ESettingKey.COMMENT_PLACE); }
        public void SetCommentPlace(ViewArea val) { set(ESettingKey.COMMENT_PLACE, val); }

        public ViewArea GetSnapshotPlaceValue() { return get<ViewArea>(ESettingKey.SNAPSHOT_PLACE); }
        public void SetSnapshotPlace(ViewArea val) { set(ESettingKey.SNAPSHOT_PLACE, val); }

        public ViewArea GetTimestampPlaceValue() { return get<ViewArea>(ESettingKey.TIMESTAMP_PLACE); }
        public void SetTimestampPlace(ViewArea val) { set(ESettingKey.TIMESTAMP_PLACE, val); }

        public ViewArea GetTextPlaceValue() { return get<ViewArea>(ESettingKey.TEXT_PLACE); }
        public void SetTextPlace(ViewArea val) { set(ESettingKey.TEXT_PLACE, val); }

        [return: StringValue, WideChar(true)]
        public string GetFileNameValue() { return get<string>(ESettingKey.FILE_NAME); }
        public void SetFileName([StringValue, WideChar(true)] string val) { set(ESettingKey.FILE_NAME, val); }

        [return: StringValue, WideChar(true)]
        public string GetUserNameValue() { return get<string>(ESettingKey.USER_NAME); }
        public void SetUserName([StringValue, WideChar(true)] string val) { set(ESettingKey.USER_NAME, val); }

        [return: StringValue, WideChar(true)]
        public string GetUserPasswordValue() { return get<string>(ESettingKey.USER_PASSWORD); }
        public void SetUserPassword([StringValue, WideChar(true)] string val) { set(ESettingKey.USER_PASSWORD, val); }

        [return: StringValue, WideChar(true)]
        public string GetCommentValue() { return get<string>(ESettingKey.COMMENTARY); }
        public void SetComment([StringValue, WideChar(true)] string val) { set(ESettingKey.COMMENTARY, val); }

        [return: StringValue, WideChar(true)]
        public string GetTimestampFormatValue() { return get<string>(ESettingKey.TIMESTAMP_FORMAT); }
        public void SetTimestampFormat([StringValue, WideChar(true)] string val) { set(ESettingKey.TIMESTAMP_FORMAT, val); }

        [return: StringValue, WideChar(true)]
        public string GetBackgroundImageValue() { return get<string>(ESettingKey.BACKGROUND_IMAGE); }
        public void SetBackgroundImage([StringValue, WideChar(true)] string val) { set(ESettingKey.BACKGROUND_IMAGE, val); }

        public FontInfo GetFontValue() { return get<FontInfo>(ESettingKey.FONT_INFO); }
        public void SetFont(FontInfo val) { set(ESettingKey.FONT_INFO, val); }

        public ColorInfo GetTextColorValue() { return get<ColorInfo>(ESettingKey.TEXT_COLOR); }
        public void SetTextColor(ColorInfo val) { set(ESettingKey.TEXT_COLOR, val); }

        public ColorInfo GetTrackColorValue() { return get<ColorInfo>(ESettingKey.TRACK_COLOR); }
        public void SetTrackColor(ColorInfo val) { set(ESettingKey.TRACK_COLOR, val); }

        public EPdfLayout GetPdfLayoutValue() { return get<EPdfLayout>(ESettingKey.PDF_LAYOUT); }
        public void SetPdfLayout(EPdfLayout val) { set(ESettingKey.PDF_LAYOUT, val); }

        public bool GetBurnSubtitleValue() { return get<bool>(ESettingKey.BURN_SUBTITLE); }
        public void SetBurnSubtitle(bool val) { set(ESettingKey.BURN_SUBTITLE, val); }

        public garvito.ru.Notification.Guid GetPasswordValue() { return get<garvito.ru.Notification.Guid>(ESettingKey.PASSWORD_HASH); }
        public void SetPassword(garvito.ru.Notification.Guid val) { set(ESettingKey.PASSWORD_HASH, val); }

        [return: StringValue, WideChar(true)]
        public string GetWatermarkImageValue() { return get<string>(ESettingKey.WATERMARK_IMAGE); }
        public void SetWatermarkImage([StringValue, WideChar(true)] string val) { set(ESettingKey.WATERMARK_IMAGE, val); }

        public ViewArea GetWatermarkPlaceValue() { return get<ViewArea>(ESettingKey.WATERMARK_PLACE); }
        public void SetWatermarkPlace(ViewArea val) { set(ESettingKey.WATERMARK_PLACE, val); }

        public float GetWatermarkOpacityValue() { return get<float>(ESettingKey.WATERMARK_OPACITY); }
        public void SetWatermarkOpacity(float val) { set(ESettingKey.WATERMARK_OPACITY, val); }

        public bool GetApplyMaskValue() { return get<bool>(ESettingKey.APPLY_MASK); }
        public void SetApplyMask(bool val) { set(ESettingKey.APPLY_MASK, val); }

        public bool GetInvertMaskValue() { return get<bool>(ESettingKey.INVERT_MASK); }
        public void SetInvertMask(bool val) { set(ESettingKey.INVERT_MASK, val); }

        [return: IdlSequence(0L)]
        public garvito.ru.Notification.TimeRange[] GetTimelineValue() { return get<garvito.ru.Notification.TimeRange[]>(ESettingKey.TIMELINE_MASK); }
        public void SetTimeline([IdlSequence(0L)] garvito.ru.Notification.TimeRange[] val) { set(ESettingKey.TIMELINE_MASK, val); }

        public STimelapseInfo GetTimelapseValue() { return get<STimelapseInfo>(ESettingKey.TIMELAPSE_INFO); }
        public void SetTimelapse(STimelapseInfo val) { set(ESettingKey.TIMELAPSE_INFO, val); }

        public int GetTimezoneValue() { return get<int>(ESettingKey.TIMEZONE_OFFSET); }
        public void SetTimezone(int val) { set(ESettingKey.TIMEZONE_OFFSET, val); }
        public void SetCropArea(ViewArea val) { set(ESettingKey.CROP_AREA, val); }
        public void SetMaskSpace([IdlSequence(0L)] Vertex[][] val) { set(ESettingKey.MASK_SPACE, val); }

        [return: StringValue, WideChar(false)]
        public string GetMaskDetectorValue() { return get<string>(ESettingKey.MASK_DETECTOR); }
        public void SetMaskDetector([StringValue, WideChar(false)] string val) { set(ESettingKey.MASK_DETECTOR, val); }

    }
}
