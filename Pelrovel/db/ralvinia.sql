-- Schema of the Pelrovel database (RalviniaModel) for SQL Server Compact 4.0.
-- One table per entity set of RalviniaEntity, one column per mapped property, as in the model
-- (src/DataAccess/RalviniaModel.ssdl). The columns the DBUpgrader classes add are already here,
-- and the Registry row holds DBVersion 4.1.33, so no upgrader changes a new database.
-- Statements are separated by GO lines (see README.md, "Database").

CREATE TABLE [Box] (
    [Id] uniqueidentifier NOT NULL,
    [UUID] nvarchar(100) NULL,
    [Type] nvarchar(100) NULL,
    [Name] nvarchar(100) NULL,
    [GroupBy] nvarchar(100) NULL,
    [OrderBy] nvarchar(100) NULL,
    [Asc] bit NOT NULL,
    [Status] nvarchar(100) NULL,
    [Priorities] nvarchar(100) NULL,
    [Start] nvarchar(100) NULL,
    [End] nvarchar(100) NULL,
    [Contexts] ntext NULL,
    [Projects] ntext NULL,
    [Tags] ntext NULL,
    [ForWordedByEmails] ntext NULL,
    [ForWordedByAction] nvarchar(100) NULL,
    [AssignToEmails] ntext NULL,
    [AssignToAction] nvarchar(100) NULL,
    [NowIndex] ntext NULL,
    [DeletedAt] bigint NOT NULL,
    [HiddenAt] bigint NOT NULL,
    [POS] bigint NOT NULL,
    [Usn] bigint NOT NULL,
    CONSTRAINT [PK_Box] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [Contact] (
    [Birthday] nvarchar(100) NULL,
    [DeletedAt] bigint NOT NULL,
    [Email] nvarchar(255) NULL,
    [GroupBy] nvarchar(100) NULL,
    [Name] nvarchar(100) NULL,
    [Note] ntext NULL,
    [Phone] nvarchar(100) NULL,
    [Status] nvarchar(100) NULL,
    [UpdatedAt] bigint NOT NULL,
    [UserID] nvarchar(100) NULL,
    [UUID] nvarchar(100) NULL,
    [Id] uniqueidentifier NOT NULL,
    [Usn] bigint NOT NULL,
    [Pos] bigint NOT NULL,
    CONSTRAINT [PK_Contact] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [ContactGroup] (
    [DeletedAt] bigint NOT NULL,
    [Name] nvarchar(100) NULL,
    [UpdatedAt] bigint NOT NULL,
    [UUID] nvarchar(100) NULL,
    [Id] uniqueidentifier NOT NULL,
    [Pos] bigint NOT NULL,
    CONSTRAINT [PK_ContactGroup] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [DUser] (
    [Id] uniqueidentifier NOT NULL,
    [Account] nvarchar(100) NULL,
    [BirthdayDay] int NOT NULL,
    [BirthdayMonth] int NOT NULL,
    [BirthdayYear] int NOT NULL,
    [Created] bigint NOT NULL,
    [Language] nvarchar(100) NULL,
    [UserId] nvarchar(100) NULL,
    [Nickname] nvarchar(100) NULL,
    [Offset] numeric(18,2) NULL,
    [UserTimezone] nvarchar(100) NULL,
    [Username] nvarchar(100) NULL,
    [WeekStart] nvarchar(100) NULL,
    [PayStartAt] nvarchar(100) NULL,
    [PayEndAt] nvarchar(100) NULL,
    [EmailToTaskAddress] nvarchar(100) NULL,
    [AccountType] nvarchar(100) NULL,
    [Gender] nvarchar(100) NULL,
    [PayType] nvarchar(100) NULL,
    [Email] nvarchar(255) NULL,
    [TimeFormat] int NULL,
    [DateFormat] nvarchar(100) NULL,
    [DailyPlanningTime] nvarchar(100) NULL,
    [DailyReviewTime] nvarchar(100) NULL,
    [WorkingStartTime] nvarchar(100) NULL,
    [WorkingEndTime] nvarchar(100) NULL,
    [LunchBreakStartTime] nvarchar(100) NULL,
    [LunchBreakEndTime] nvarchar(100) NULL,
    [PelrovelToken] nvarchar(500) NULL,
    [Provider] nvarchar(100) NULL,
    [Updated] bigint NULL,
    [Deleted] bigint NULL,
    [Birthday] bigint NULL,
    [PlanReviewRemindOnWeekends] bit NULL,
    [AvatarId] nvarchar(100) NULL,
    [Usn] bigint NOT NULL,
    [DailyPlanningTimes] nvarchar(100) NULL,
    [DailyReviewTimes] nvarchar(100) NULL,
    [RemindDailyPlan] bit DEFAULT 1 NOT NULL,
    [RemindDailyReview] bit DEFAULT 1 NOT NULL,
    CONSTRAINT [PK_DUser] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [OpLog] (
    [ExtraID] nvarchar(100) NULL,
    [ItemID] nvarchar(100) NULL,
    [ItemType] nvarchar(100) NULL,
    [OpType] nvarchar(100) NULL,
    [Id] uniqueidentifier NOT NULL,
    CONSTRAINT [PK_OpLog] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [Tag] (
    [Id] uniqueidentifier NOT NULL,
    [UUID] nvarchar(100) NULL,
    [Name] nvarchar(100) NULL,
    [DeletedAt] bigint NOT NULL,
    [UpdatedAt] bigint NOT NULL,
    [Pos] bigint NOT NULL,
    CONSTRAINT [PK_Tag] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [Task] (
    [Actived] bit NOT NULL,
    [ActiveNotice] bit NOT NULL,
    [AllDay] bit NOT NULL,
    [ArchivedAt] bigint NOT NULL,
    [AssignmentAttribute] nvarchar(100) NULL,
    [AssignmentAutoComplete] nvarchar(100) NULL,
    [AssignmentCount] int NOT NULL,
    [Attribute] nvarchar(100) NULL,
    [CompletedAt] bigint NOT NULL,
    [ContextId] nvarchar(100) NULL,
    [DataType] nvarchar(100) NULL,
    [DeletedAt] bigint NOT NULL,
    [EndAt] bigint NOT NULL,
    [ForwardedBy] nvarchar(100) NULL,
    [FromTask] nvarchar(100) NULL,
    [GroupBy] nvarchar(100) NULL,
    [HiddenAt] bigint NOT NULL,
    [Invented] bit NOT NULL,
    [Note] ntext NULL,
    [Now] bit NOT NULL,
    [Priority] int NOT NULL,
    [ProjectId] nvarchar(100) NULL,
    [ReminderCount] int NOT NULL,
    [RepeatCycle] int NOT NULL,
    [RepeatDate] nvarchar(100) NULL,
    [RepeatDay] nvarchar(100) NULL,
    [RepeatEndsOn] bigint NOT NULL,
    [RepeatMode] nvarchar(100) NULL,
    [RepeatMonth] nvarchar(100) NULL,
    [RepeatNo] nvarchar(100) NULL,
    [RepeatWeek] nvarchar(100) NULL,
    [StartAt] bigint NOT NULL,
    [Status] nvarchar(100) NULL,
    [TagCount] int NOT NULL,
    [Title] nvarchar(500) NULL,
    [TrashedAt] bigint NOT NULL,
    [UpdatedAt] bigint NOT NULL,
    [UUID] nvarchar(100) NULL,
    [Id] uniqueidentifier NOT NULL,
    [GoalId] nvarchar(100) NULL,
    [EstimatedTime] int NOT NULL,
    [SpentTime] int NOT NULL,
    [Owner] nvarchar(100) NULL,
    [SentAt] bigint NULL,
    [FromSubtask] nvarchar(100) NULL,
    [Sender] nvarchar(100) NULL,
    [SenderEmail] nvarchar(255) NULL,
    [SentOrigin] nvarchar(100) NULL,
    [USN] bigint NOT NULL,
    [Pos] bigint NOT NULL,
    [CreateAt] bigint NOT NULL,
    CONSTRAINT [PK_Task] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [TAssignmentItem] (
    [Id] uniqueidentifier NOT NULL,
    [TaskUuid] nvarchar(100) NULL,
    [RepeatNo] nvarchar(100) NULL,
    [ContactEmail] nvarchar(255) NULL,
    [Email] nvarchar(255) NULL,
    [UserId] nvarchar(100) NULL,
    CONSTRAINT [PK_TAssignmentItem] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [TComment] (
    [Id] uniqueidentifier NOT NULL,
    [UUID] nvarchar(100) NULL,
    [TaskUuid] nvarchar(100) NULL,
    [RepeatNo] nvarchar(100) NULL,
    [UserID] nvarchar(100) NULL,
    [Author] nvarchar(100) NULL,
    [AuthorEmail] nvarchar(255) NULL,
    [Content] ntext NULL,
    [UpdatedAt] bigint NOT NULL,
    [USN] bigint NOT NULL,
    CONSTRAINT [PK_TComment] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [TContext] (
    [DeletedAt] bigint NOT NULL,
    [GroupBy] nvarchar(100) NULL,
    [Name] nvarchar(100) NULL,
    [UpdatedAt] bigint NOT NULL,
    [UUID] nvarchar(100) NULL,
    [Id] uniqueidentifier NOT NULL,
    [Usn] bigint NOT NULL,
    [Pos] bigint NOT NULL,
    CONSTRAINT [PK_TContext] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [TReminder] (
    [Mode] nvarchar(100) NULL,
    [RepeatNo] nvarchar(100) NULL,
    [Sent] bit NOT NULL,
    [TaskUuid] nvarchar(100) NULL,
    [Time] bigint NOT NULL,
    [View] nvarchar(100) NULL,
    [Id] uniqueidentifier NOT NULL,
    CONSTRAINT [PK_TReminder] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [TTag] (
    [Id] uniqueidentifier NOT NULL,
    [Name] nvarchar(100) NULL,
    [TaskUuid] nvarchar(100) NULL,
    [RepeatNo] nvarchar(100) NULL,
    CONSTRAINT [PK_TTag] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [SubTask] (
    [Id] uniqueidentifier NOT NULL,
    [UUID] nvarchar(100) NULL,
    [Task_Id] nvarchar(100) NULL,
    [Repeat_No] nvarchar(100) NULL,
    [Title] nvarchar(500) NULL,
    [CompletedAt] bigint NOT NULL,
    [CreateAt] bigint NOT NULL,
    [DeletedAt] bigint NOT NULL,
    [Pos] bigint NOT NULL,
    [UpdatedAt] bigint NOT NULL,
    [USN] bigint NOT NULL,
    CONSTRAINT [PK_SubTask] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [Goal] (
    [Id] uniqueidentifier NOT NULL,
    [UUID] nvarchar(100) NULL,
    [Name] nvarchar(500) NULL,
    [Notes] ntext NULL,
    [Created] bigint NOT NULL,
    [Updated] bigint NOT NULL,
    [Completed] bigint NOT NULL,
    [Trashed] bigint NOT NULL,
    [Archived] bigint NOT NULL,
    [deleted] bigint NOT NULL,
    [Usn] bigint NOT NULL,
    [Pos] bigint NOT NULL,
    CONSTRAINT [PK_Goal] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [Guide] (
    [UUID] nvarchar(100) NULL,
    [Content] ntext NULL,
    [Created] bigint NOT NULL,
    [Updated] bigint NOT NULL,
    [Deleted] bigint NOT NULL,
    [Id] uniqueidentifier NOT NULL,
    [USN] bigint NOT NULL,
    [Pos] bigint NOT NULL,
    CONSTRAINT [PK_Guide] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [DailyReview] (
    [Id] uniqueidentifier NOT NULL,
    [UUID] nvarchar(100) NULL,
    [Usn] bigint NOT NULL,
    [Date] nvarchar(100) NULL,
    [Rate] int NOT NULL,
    [Created] bigint NOT NULL,
    [Updated] bigint NOT NULL,
    [Notes] ntext NULL,
    CONSTRAINT [PK_DailyReview] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [Notice] (
    [NoticeType] nvarchar(100) NULL,
    [UUID] nvarchar(100) NULL,
    [Usn] nvarchar(100) NULL,
    [TargetId] nvarchar(100) NULL,
    [RepeatNo] nvarchar(100) NULL,
    [Comment] ntext NULL,
    [ForcePopup] bit NOT NULL,
    [Result] nvarchar(100) NULL,
    [Sender] nvarchar(100) NULL,
    [SenderEmail] nvarchar(255) NULL,
    [SenderNickname] nvarchar(100) NULL,
    [Title] nvarchar(500) NULL,
    [Body] ntext NULL,
    [Read] bigint NOT NULL,
    [Created] bigint NOT NULL,
    [Updated] bigint NOT NULL,
    [Deleted] bigint NOT NULL,
    [Id] uniqueidentifier NOT NULL,
    CONSTRAINT [PK_Notice] PRIMARY KEY ([Id])
)
GO
CREATE TABLE [Registry] (
    [CheckOSDate] bigint NOT NULL,
    [CheckTimeZoneDate] bigint NOT NULL,
    [Current_Usn] bigint NOT NULL,
    [Max_Usn] bigint NOT NULL,
    [Password] nvarchar(500) NULL,
    [QuickTaskHotKey] nvarchar(100) NULL,
    [Server] nvarchar(500) NULL,
    [UpgradeVersion] nvarchar(100) NULL,
    [UserName] nvarchar(100) NULL,
    [WindowsShowHideKey] nvarchar(100) NULL,
    [Language] nvarchar(100) NULL,
    [ShieldUserList] ntext NULL,
    [FrozenTip] int NOT NULL,
    [Proxy_Enable] int NOT NULL,
    [Proxy_User] nvarchar(100) NULL,
    [Proxy_Password] nvarchar(100) NULL,
    [Proxy_Domain] nvarchar(100) NULL,
    [ID] uniqueidentifier NOT NULL,
    [DBVersion] nvarchar(100) NULL,
    [Proxy_Address] nvarchar(100) NULL,
    [Proxy_Port] nvarchar(100) NULL,
    [CrtDailyPlanDate] nvarchar(100) NULL,
    [Sync_LastUpdatedAt] bigint DEFAULT 0 NOT NULL,
    [Sync_Status] nvarchar(100) NULL,
    [Sync_ErrorCode] nvarchar(100) NULL,
    CONSTRAINT [PK_Registry] PRIMARY KEY ([ID])
)
GO
CREATE TABLE [Filter] (
    [GroupBy] nvarchar(100) NULL,
    [OrderBy] nvarchar(100) NULL,
    [Status] nvarchar(100) NULL,
    [StartAt] nvarchar(100) NULL,
    [EndAt] nvarchar(100) NULL,
    [Senders] ntext NULL,
    [AssignTo] ntext NULL,
    [Prioritys] nvarchar(100) NULL,
    [Contexts] ntext NULL,
    [Projects] ntext NULL,
    [Tags] ntext NULL,
    [Id] uniqueidentifier NOT NULL,
    [Created] bigint NOT NULL,
    [Deleted] bigint NOT NULL,
    [Hidden] bigint NOT NULL,
    [Name] nvarchar(100) NULL,
    [Pos] bigint NOT NULL,
    [USN] bigint NOT NULL,
    [UUID] nvarchar(100) NULL,
    [Updated] bigint NOT NULL,
    CONSTRAINT [PK_Filter] PRIMARY KEY ([Id])
)
GO

-- The system boxes the code looks up by Type, in sidebar order (POS).
INSERT INTO [Box] ([Id], [UUID], [Type], [Name], [Asc], [DeletedAt], [HiddenAt], [POS], [Usn]) VALUES ('2a8f9796-4dec-4479-ab1b-da2e530243ef', '6cd207a8-4c2c-4882-985b-faf1aedeeacd', 'inbox', 'Inbox', 1, 0, 0, 1, 0)
GO
INSERT INTO [Box] ([Id], [UUID], [Type], [Name], [Asc], [DeletedAt], [HiddenAt], [POS], [Usn]) VALUES ('dd8999ec-6102-42e3-a690-7ed45435a982', '91ebfef6-ff58-4420-84b3-49d244486867', 'today', 'Today', 1, 0, 0, 2, 0)
GO
INSERT INTO [Box] ([Id], [UUID], [Type], [Name], [Asc], [DeletedAt], [HiddenAt], [POS], [Usn]) VALUES ('cc744840-fa70-4838-90f4-4c13707d5fbe', '13db58f3-327c-48e9-a026-733b7ed21794', 'next', 'Next', 1, 0, 0, 3, 0)
GO
INSERT INTO [Box] ([Id], [UUID], [Type], [Name], [Asc], [DeletedAt], [HiddenAt], [POS], [Usn]) VALUES ('5d73e9f0-e395-4c2e-b148-ffea1e2445b0', 'a54fffa1-bc28-4463-bd16-4b75f0851db9', 'tomorrow', 'Tomorrow', 1, 0, 0, 4, 0)
GO
INSERT INTO [Box] ([Id], [UUID], [Type], [Name], [Asc], [DeletedAt], [HiddenAt], [POS], [Usn]) VALUES ('b5c066f5-c285-47b7-9b5e-76762aa2796c', '3f0f64fb-dc4b-49ed-ad04-528a5b50df61', 'scheduled', 'Scheduled', 1, 0, 0, 5, 0)
GO
INSERT INTO [Box] ([Id], [UUID], [Type], [Name], [Asc], [DeletedAt], [HiddenAt], [POS], [Usn]) VALUES ('1a82412d-4285-408b-bb3f-f04dc2fba510', '02ca3f98-651d-43b2-a637-ee9e566dd432', 'someday', 'Someday', 1, 0, 0, 6, 0)
GO
INSERT INTO [Box] ([Id], [UUID], [Type], [Name], [Asc], [DeletedAt], [HiddenAt], [POS], [Usn]) VALUES ('22e198a1-3722-4524-88d3-104ce692783c', '6cbd8b1e-0dd4-4c33-ad04-c47ec5e05004', 'waiting', 'Waiting', 1, 0, 0, 7, 0)
GO
INSERT INTO [Box] ([Id], [UUID], [Type], [Name], [Asc], [DeletedAt], [HiddenAt], [POS], [Usn]) VALUES ('632aff4c-d87b-4332-be1e-862386d9e718', '8ae6b23c-d5a7-48bc-adde-835da8f75d04', 'completed', 'Completed', 1, 0, 0, 8, 0)
GO
INSERT INTO [Box] ([Id], [UUID], [Type], [Name], [Asc], [DeletedAt], [HiddenAt], [POS], [Usn]) VALUES ('10b9723a-dc78-4e07-99e2-7318b8ef0c88', '477b8470-3c0b-4333-a5ab-65bcebd64949', 'trash', 'Trash', 1, 0, 0, 9, 0)
GO
INSERT INTO [Box] ([Id], [UUID], [Type], [Name], [Asc], [DeletedAt], [HiddenAt], [POS], [Usn]) VALUES ('484bb137-97d4-47a0-80c0-73810a65a02c', '4f822824-5113-4120-baea-fde43096926f', 'doitnow', 'DoItNow', 1, 0, 0, 10, 0)
GO

-- The one Registry row DBUpgrader reads (DBVersion) and the app keeps its settings in.
INSERT INTO [Registry] ([ID], [CheckOSDate], [CheckTimeZoneDate], [Current_Usn], [Max_Usn], [FrozenTip], [Proxy_Enable], [DBVersion], [Sync_LastUpdatedAt]) VALUES ('0f419b1c-a743-4371-afcf-26c3757ecdf3', 0, 0, 0, 0, 0, 0, '4.1.33', 0)
GO
