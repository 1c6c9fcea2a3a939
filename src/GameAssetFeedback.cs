public enum AssetBasicType
{
	Basic,
	Normal,
}

/// <summary>
/// Blocks start at fixed hundreds: 110, 210, 310, 410, 510. Members without a value count up by one
/// from the one before.
/// </summary>
public enum AssetCategoryType
{
	None						 = 0,
	
	#region 宝宝基础类
	/// <summary>
	/// Basic members take 1 through 8, after None.
	/// </summary>
	Basic_Body,
	Basic_Head,
	Basic_Eye,
	Basic_EyeBlow,
	Basic_Towel,
	Basic_Hair,
	Basic_Torus,
	Basic_Diapers,

	#endregion

	#region 换装系统
	/// <summary>
	/// 宝宝胎记
	/// </summary>
	DU_Ornament					= 110,
	/// <summary>
	/// 宝宝围兜
	/// </summary>
	DU_Bib,
	/// <summary>
	/// 宝宝上下裝
	/// </summary>
	DU_Suit,
	/// <summary>
	/// 宝宝下装,裤子
	/// </summary>
	DU_Bottom,
	/// <summary>
	/// 宝宝上装
	/// </summary>
	DU_Top,
	/// <summary>
	/// 宝宝鞋子
	/// </summary>
	DU_Shoes,
	/// <summary>
	/// 宝宝帽子
	/// </summary>
	DU_Hat,
	/// <summary>
	/// 宝宝眼镜
	/// </summary>
	DU_Glasser,
	/// <summary>
	/// 宝宝衣服
	/// </summary>
	DU_Bedgown,

	#endregion

	#region 化妆系统
	/// <summary>
	/// 眉毛
	/// </summary>
	Makeup_Eyebrow				= 210,
	/// <summary>
	/// 睑内线
	/// </summary>
	Makeup_Eye,
	/// <summary>
	/// 假睫毛
	/// </summary>
	Makeup_Eyelash,
	/// <summary>
	/// 眼尾线
	/// </summary>
	Makeup_Eyeline,
	/// <summary>
	/// 眼影
	/// </summary>
	Makeup_EyeShadow,
	/// <summary>
	/// 口红
	/// </summary>
	Makeup_Lipstick,
	/// <summary>
	/// 唇彩
	/// </summary>
	Makeup_Lipgloss,
	/// <summary>
	/// 腮红
	/// </summary>
	Makeup_Cheek,
	/// <summary>
	/// 画笔
	/// </summary>
	Makeup_Painting,
	#endregion

	#region Photo
	Photo_BgTxture				= 310,
	Photo_AlbumImage,
	#endregion
	#region Spa
	/// <summary>
	/// Cleansers -- Mask -- 2
	/// </summary>
	Spa_Cleanser				= 410,
    /// <summary>
    /// Mask --Mask -- 0
    /// </summary>
    Spa_Mask                    = 411,
	/// <summary>
	/// Acne scars -- FaceInk -- 3
	/// </summary>
	Spa_Pimple               	= 412,
	/// <summary>
	/// Pinch the nose -- Pinch -- 1
	/// </summary>
	Spa_Nosestrip               = 413,
    /// <summary>
    /// Rejuvenate -- Steam --4
    /// </summary>
    Spa_Steam                   = 414,
    /// <summary>
    /// White bobby -- Bobby -- 5
    /// </summary>
    Spa_Pouch                   = 415,
    /// <summary>
    /// Cover spots -- Concealer -- 6
    /// </summary>
    Spa_Concealer               = 416,
    /// <summary>
    ///Perfume
    /// </summary>
    Spa_Perfume                 = 417,
	/// <summary>
	///Towel
	/// </summary>
	Spa_Towel                   = 419,

	/// <summary>
	/// For the brush
	/// </summary>
	Spa_PimpleSwab              = 418,
	#endregion

	#region Nail
	/// <summary>
	/// Decorations -- Jewel -- 101
	/// </summary>
	Nail_Accessories            = 510,
	/// <summary>
	/// Nail polish -- Nail -- 95
	/// </summary>
	Nail_Polish                 = 511,
	/// <summary>
	/// Nail art -- Nail art -- 94
	/// </summary>
	Nail_Pattern                = 512,
	/// <summary>
	/// Rings -- Jewelry -- 98
	/// </summary>
	Nail_Ring                   = 513,
	/// <summary>
	/// Nail shapes -- Nail shapes -- 96
	/// </summary>
	Nail_Shape                  = 514,
	/// <summary>
	/// Nail_Nail_1 to Nail_Nail_5 take 515 to 519.
	/// </summary>
	Nail_Nail_1                 = 515,
	Nail_Nail_2                 = 516,
	Nail_Nail_3                 = 517,
	Nail_Nail_4                 = 518,
	Nail_Nail_5                 = 519,
	#endregion

}

/// <summary>
/// Implicit members follow the value before them. Color_Navy is 5, Color_Blue 6, Color_Green 8,
/// Color_Yellow 9 and Color_Orange 11. Inserting a member shifts the implicit values after it.
/// </summary>
public enum AssetColorType
{
	None				= 0,
	Default 			= 1,
	Color_Red			= 2,
	Color_Powder 		= 3,
	Color_Purple 		= 4,
	Color_Navy,
	Color_Blue			,
	Color_Young			= 7,
	Color_Green,
	Color_Yellow,
	Color_Naturals		= 10,
	Color_Orange,
}
