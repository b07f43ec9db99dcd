/*
 * Immutable data holders for suppliers, users, addresses, designers, products, orders, design
 * works, styles and room spaces, which other code builds and then reads. Many classes derive from
 * TbBasicInfo, so each constructor passes a name, a thumbnail URL and an index up its chain and
 * stores only the fields it adds. Every property has a private setter that is assigned only in a
 * constructor, so values are fixed once an object is built. Array arguments are kept as the same
 * reference the caller passed. Prices, counts and amounts stay as strings, and nothing here parses
 * them.
 */
using System;

namespace Oblavel
{
	/// <summary>
	/// Shared base for the list-style types: whichever argument a subclass treats as its display
	/// name and thumbnail ends up in Name and ThumbUrl.
	/// </summary>
	public class TbBasicInfo
	{
		public TbBasicInfo(string name, string thumbUrl, int selIndex)
		{
			Name = name;
			ThumbUrl = thumbUrl;
			SelfIndex = selIndex;
		}

		public string		Name { get; private set;}
		public string		ThumbUrl { get; private set;}
		/// <summary>
		/// SelfIndex is the caller's index stored as given; nothing here checks its range or
		/// whether two objects share the same value.
		/// </summary>
		public int			SelfIndex {get; private set;}
	}

	/// <summary>
	/// supName becomes the inherited Name and sThumb becomes ThumbUrl, while sImg is a separate
	/// image kept in Supplier_Image.
	/// </summary>
	public class TbSupplierInfoLite : TbBasicInfo
	{
		public TbSupplierInfoLite(string supId, string supName, string sThumb, string sImg, string descrip, int selIndex) 
			: base(supName, sThumb, selIndex)
		{
			Id 				= supId;
			Description 	= descrip;
			Supplier_Image 	= sImg;
		}

		public string Id {get; private set;}
		public string Description {get; private set;}
		public string Supplier_Image {get; private set;}
	}

	public class TbSupplierInfoDetail : TbSupplierInfoLite
	{
		/// <summary>
		/// region is inserted just before selIndex, so argument positions shift compared with
		/// TbSupplierInfoLite; the seventh argument here is the index.
		/// </summary>
		public TbSupplierInfoDetail(string supId, string supName, string sThumb, string sImg, string descrip, string region, int selIndex)
			: base(supId, supName, sThumb, sImg, descrip, selIndex)
		{
			Region 			= region;
		}

		public string Region {get; private set;}
	}

	public class TbUserInfoLite : TbBasicInfo
	{
		/// <summary>
		/// designerId comes first, and atIndex defaults to 0, so a caller that leaves it out gets
		/// SelfIndex 0.
		/// </summary>
		public TbUserInfoLite(string designerId, string userName, string userImgUrl, string uRegion, int atIndex = 0) 
			: base(userName, userImgUrl, atIndex)
		{
			Designer_ID = designerId;
			Region 		= uRegion;
		}

		public string Region {get; private set;}
		public string Designer_ID {get; private set;}
	}

	public class TbUserInfo : TbUserInfoLite
	{
		/// <summary>
		/// designerId moves to the last position and defaults to null, and the constructor reorders
		/// the arguments when it forwards them: new TbUserInfo("a", "u.png", "r", "addr") gives
		/// Name "a", Designer_ID null, SelfIndex 0 and Address "addr".
		/// </summary>
		public TbUserInfo(string userName, string userImgUrl, string uRegion, string uAddress, int atIndex = 0, string designerId = null) 
			: base(designerId, userName, userImgUrl, uRegion, atIndex)
		{
			Address = uAddress;
		}

		public string Address {get; private set;}
	}

	/// <summary>
	/// Does not derive from TbBasicInfo, so it has no Name or ThumbUrl and keeps its own SelIndex
	/// instead of SelfIndex.
	/// </summary>
	public class TbUserAddressInfoLite
	{
		public TbUserAddressInfoLite(string addId, string addName, string userId, string country, string province
			, string city, string address, string celNum, bool isDefault, int selIndex)
		{
			AddressID 			= addId;
			AddressName 		= addName;
			UserID 				= userId;
			Country 			= country;
			Province 			= province;
			City 				= city;
			Address 			= address;
			MobileNumber 		= celNum;
			// The default flag is stored per address; nothing here stops several addresses of one
			// user from all being marked default.
			IsDefaultAddress 	= isDefault;
			SelIndex			= selIndex;
		}

		public string AddressID 		{get; private set;}
		public string AddressName 		{get; private set;}
		public string UserID 			{get; private set;}
		public string Country 			{get; private set;}
		public string Province			{get; private set;}
		public string City 				{get; private set;}
		public string Address			{get; private set;}
		public string MobileNumber 		{get; private set;}
		public bool IsDefaultAddress 	{get; private set;}
		public int SelIndex				{get; private set;}
	}

	/// <summary>
	/// Adds no members and forwards all ten arguments unchanged, so a Detail instance holds exactly
	/// the values a Lite built with the same arguments would.
	/// </summary>
	public class TbUserAddressInfoDetail : TbUserAddressInfoLite
	{
		public TbUserAddressInfoDetail(string addId, string addName, string userId, string country, string province
			, string city, string address, string celNum, bool isDefault, int selIndex) 
			: base(addId, addName, userId, country, province, city, address, celNum, isDefault, selIndex)
		{
		}
	}

	/// <summary>
	/// desName and desThumb go to the base; the click and favourite counts are kept as the strings
	/// passed.
	/// </summary>
	public class TbDesignerInfoLite : TbBasicInfo
	{
		public TbDesignerInfoLite(string desId, string desName, string desThumb, string clicks, string favTimes, string description, int selIndex)
			: base(desName, desThumb, selIndex)
		{
			DesignerId 			= desId;
			ClickCount			= clicks;
			FavourHowManyTimes 	= favTimes;
			Description 		= description;
		}

		public string DesignerId{get; private set;}
		public string ClickCount{get; private set;}
		public string FavourHowManyTimes{get; private set;}
		public string Description {get; private set;}
	}

	/// <summary>
	/// Stands alone rather than deriving from TbBasicInfo, so its name and image live in its own P_
	/// properties; the order, click and collect counts are strings.
	/// </summary>
	public class TbDesignerDetail_NewA
	{
		public TbDesignerDetail_NewA(string userId, string userName, string userImg, string region
			, string orderCount, string clicks, string collects, string description, TbDesignWorkInfoLite[] wkList)
		{
			P_UserID 			= userId;
			P_UserName			= userName;
			P_UserImg			= userImg;
			P_RegionName		= region;
			P_OrderCount		= orderCount;
			P_ClickCounts		= clicks;
			P_CollectCounts		= collects;
			P_Description		= description;
			// The design work array is stored by reference, so later changes the caller makes to
			// its elements show through here; a null or empty array is stored as given.
			P_DesignWorkList	= wkList;
		}

		public string P_UserID					{ get; private set; }
		public string P_UserName				{ get; private set; }
		public string P_UserImg					{ get; private set; }
		public string P_RegionName				{ get; private set; }
		public string P_OrderCount				{ get; private set; }
		public string P_ClickCounts				{ get; private set; }
		public string P_CollectCounts			{ get; private set; }
		public string P_Description				{ get; private set; }
		public TbDesignWorkInfoLite[] P_DesignWorkList	{ get; private set; }
	}

	/// <summary>
	/// gName and gThumb go to the base as Name and ThumbUrl, and the remaining string fields plus
	/// the colour array are stored one by one; selIndex is the last argument.
	/// </summary>
	public class TbProductInfoDetail : TbBasicInfo
	{
		public TbProductInfoDetail(string gId, string gSpace, string catId, string sn, string gName
			, string clickCounts, string inStockAmt, string weight, string mPrice, string sPrice, string keywords
			, string gThumb, string supplier, string description, string descrDetail, string size, string structure
			, string standardNum, string paint, string bestForEnviro, string title, string fromWhere
			, TbGoodColorInfo[] gColors, int selIndex)
			: base(gName, gThumb, selIndex)
		{
			Good_ID				= gId;
			Good_Space			= gSpace;
			Category_ID			= catId;
			SerialNumber		= sn;
			ClickCounts			= clickCounts;
			InStockAmount		= inStockAmt;
			Weight				= weight;
			MarketPrice			= mPrice;
			ShopPrice			= sPrice;
			Keywords			= keywords;
			Supplier			= supplier;
			Description			= description;
			DescriptionDetail	= descrDetail;
			Size				= size;
			Structure			= structure;
			StandardNumber		= standardNum;
			Paint				= paint;
			BestForEnvironment	= bestForEnviro;
			Title				= title;
			OriginatedFrom		= fromWhere;
			// The colour array keeps the caller's reference; it is not copied and is not checked
			// for null.
			Good_Colors			= gColors;
		}

		public string Good_ID		 		{ get; private set; }
		public string Good_Space			{ get; private set; }
		public string Category_ID		 	{ get; private set; }
		public string SerialNumber		 	{ get; private set; }
		public string ClickCounts			{ get; private set; } 
		public string InStockAmount			{ get; private set; } 
		public string Weight				{ get; private set; } 
		public string MarketPrice			{ get; private set; } 
		public string ShopPrice			 	{ get; private set; }
		public string Keywords			 	{ get; private set; } 
		public string Supplier			 	{ get; private set; } 
		public string Description		 	{ get; private set; }
		public string DescriptionDetail		{ get; private set; } 
		public string Size			 	 	{ get; private set; }
		public string Structure			 	{ get; private set; }
		public string StandardNumber	 	{ get; private set; } 
		public string Paint					{ get; private set; } 
		public string BestForEnvironment 	{ get; private set; }
		public string Title					{ get; private set; }
		public string OriginatedFrom		{ get; private set; }
		public TbGoodColorInfo[] Good_Colors{ get; private set; }
	}

	/// <summary>
	/// Used as the element type of P_Goods_Photo_Album in TbProductInfoDetail_NewA.
	/// </summary>
	public class TbAlbumImageInfo
	{
		public TbAlbumImageInfo(string imgId, string imgUrl, string imgDescrip)
		{
			Img_ID 				= imgId;
			Img_URL 			= imgUrl;
			Img_Description		= imgDescrip;
		}

		public string Img_ID			{ get; private set;}
		public string Img_URL			{ get; private set; }
		public string Img_Description	{ get; private set; }
	}

	/// <summary>
	/// Three strings with no index and no base class.
	/// </summary>
	public class TbMattOrTexABBasicInfo
	{
		public TbMattOrTexABBasicInfo(string id, string name, string imgUrl)
		{
			P_AB_ID				= id;
			P_AB_Name			= name;
			P_AB_ThumbURL		= imgUrl;
		}

		public string P_AB_ID		{ get; private set; }
		public string P_AB_Name		{ get; private set; }
		public string P_AB_ThumbURL	{ get; private set; }
	}

	/// <summary>
	/// Flat record that carries the supplier fields and the good fields in one object with no base
	/// class; notSale comes between the supplier description and the logo in the argument list, so
	/// positional callers must keep that order.
	/// </summary>
	public class TbProductInfoDetail_NewA
	{
		public TbProductInfoDetail_NewA(string suppId, string suppName, string suppThumb, string suppDescrip, bool notSale
			, string suppLogo, string goodId, string goodSpace, string goodType, string goodSn
			, string goodName, string goodThumb, string shopPrice, string clicks, string goodNumber, string goodWeight
			, string markPrice, string keywords, string goodDescrip, string goodHTMLcontent, string catName, string goodSize
			, string structure, string gbNumber, string paint, string environ, string goodTitle
			, string mattId, string regionName, TbGoodColorInfo[] goodColors, TbAlbumImageInfo[] photoAlbum)
		{
		    P_Supplier_Id 		= suppId;
		    P_Supplier_Name		= suppName;
		    P_Supplier_Thumb	= suppThumb;
		    P_Supplier_Description	= suppDescrip;
    		P_NotSale			    = notSale;
			P_SuppLogo			    = suppLogo;
			P_GoodID			    = goodId;
			P_Good_Space		    = goodSpace;
			P_Good_Type			    = goodType;
			P_Good_SN			    = goodSn;
			P_Good_Name			    = goodName;
			P_Good_Thumb		    = goodThumb;
			P_Shop_Price		    = shopPrice;
			P_Clicks			    = clicks;
			P_Good_Number		    = goodNumber;
			P_Good_Weight		    = goodWeight;
			P_Market_Price		    = markPrice;
			P_KeyWords			    = keywords;
			P_Good_Description	    = goodDescrip;
			P_Good_HTML_Content	    = goodHTMLcontent;
			P_Cat_Name			    = catName;
			P_Good_Size			    = goodSize;
			P_Structure			    = structure;
			P_Gb_Number			    = gbNumber;
			P_Paint				    = paint;
			P_Environment		    = environ;
			P_Good_Title		    = goodTitle;
			// The mattId argument is stored under P_Good_Material.
			P_Good_Material		    = mattId;
			P_Region_Name		    = regionName;
			// Good_Colors lacks the P_ prefix used by the other properties here, so code reading
			// this type must use that exact name.
			Good_Colors		        = goodColors;
			P_Goods_Photo_Album	    = photoAlbum;
		}

		public string P_Supplier_Id				{ get; private set; }
		public string P_Supplier_Name			{ get; private set; }
		public string P_Supplier_Thumb			{ get; private set; }
		public string P_Supplier_Description	{ get; private set; }
		public string P_GoodID					{ get; private set; }
		public bool P_NotSale                   { get; private set; }
		public string P_SuppLogo				{ get; private set; }
		public string P_Good_Space				{ get; private set; }
		public string P_Good_Type              	{ get; private set; }
		public string P_Good_SN                	{ get; private set; }
		public string P_Good_Name              	{ get; private set; }
		public string P_Good_Thumb             	{ get; private set; }
		public string P_Shop_Price             	{ get; private set; }
		public string P_Clicks                 	{ get; private set; }
		public string P_Good_Number            	{ get; private set; }
		public string P_Good_Weight            	{ get; private set; }
		public string P_Market_Price           	{ get; private set; }
		public string P_KeyWords               	{ get; private set; }
		public string P_Good_Description       	{ get; private set; }
		public string P_Good_HTML_Content      	{ get; private set; }
		public string P_Cat_Name				{ get; private set; }
		public string P_Good_Size              	{ get; private set; }
		public string P_Structure              	{ get; private set; }
		public string P_Gb_Number              	{ get; private set; }
		public string P_Paint                  	{ get; private set; }
		public string P_Environment            	{ get; private set; }
		public string P_Good_Title             	{ get; private set; }
		public string P_Good_Material          	{ get; private set; }
		public string P_Region_Name            	{ get; private set; }
		public TbGoodColorInfo[] Good_Colors	{ get; private set; }
		public TbAlbumImageInfo[] P_Goods_Photo_Album { get; private set; }
	}

	/// <summary>
	/// Start of the chain TbProductBase, TbProductInfoBase, TbProductInfoLite, TbProductInfo; each
	/// constructor forwards id, name, thumbnail and index to the one above it and adds its own
	/// fields.
	/// </summary>
	public class TbProductBase : TbBasicInfo
	{
		public TbProductBase(string gId, string gName, string gThumbURL, int selIndex)
			: base(gName, gThumbURL, selIndex)
		{
			Good_ID = gId;
		}

		public string Good_ID { get; private set; }
	}

	public class TbProductInfoBase : TbProductBase
	{
		public TbProductInfoBase(string gid, string gName, string gThumbUrl, string gPrice, int selIndex)
			: base(gid, gName, gThumbUrl, selIndex)
		{
			// The price stays a string as given, with no formatting or parsing.
			Good_Price 		= gPrice;
		}

		public string Good_Price {get; private set;}
	}

	/// <summary>
	/// Not part of the TbBasicInfo hierarchy; cContent comes before cUserName in the arguments, and
	/// the add time is a string rather than a DateTime.
	/// </summary>
	public class TbProductInfoComment
	{
		public TbProductInfoComment(string cId, string cContent, string cUserName, string cUserId
			, string cUserThumb, string cAddTime)
		{
			CommentId 	= cId;
			CommentUserName 	= cUserName;
			CommentContent		= cContent;
			CommentUserId 		= cUserId;
			CommentUserThumb 	= cUserThumb;
			CommentAddTime	= cAddTime;
		}

		public string CommentId {get; private set;}
		public string CommentContent {get; private set;}
		public string CommentUserName {get; private set;}
		public string CommentUserId  {get; private set;}
		public string CommentUserThumb{get; private set;}
		public string CommentAddTime {get; private set;}
	}

	public class TbProductInfoLite : TbProductInfoBase
	{
		/// <summary>
		/// Good_Color is a UnityEngine.Color struct, so the value is copied on assignment; the
		/// shipping time is a DateTime.
		/// </summary>
		public TbProductInfoLite(string gId, string gNam, string gThumb, string gPrice, UnityEngine.Color gColor, DateTime shipTime
			, int selIndex)
			: base(gId, gNam, gThumb, gPrice, selIndex)
		{
			Good_Color				= gColor;
			EstimatedShippingTime 	= shipTime;
		}

		public UnityEngine.Color Good_Color {get; private set;}
		public DateTime EstimatedShippingTime {get; private set;}
	}

	public class TbProductInfo : TbProductInfoLite 
	{
		/// <summary>
		/// goodSendAmt is stored in GoodAmounts and failedGoodIds keeps the caller's array
		/// reference; atIndex defaults to 0.
		/// </summary>
		public TbProductInfo(string goodId, string goodName, string goodThumbUrl, string goodPrice
			, UnityEngine.Color goodColor, string goodSendAmt, string[] failedGoodIds, DateTime estShipTime
			, int atIndex = 0)
			: base(goodId, goodName, goodThumbUrl, goodPrice, goodColor, estShipTime, atIndex)
		{
			GoodAmounts = goodSendAmt;
			Failed_Good_Ids = failedGoodIds;
		}
			
		public string[] Failed_Good_Ids {get; private set;}
		public string GoodAmounts {get; private set;}
	}

	/// <summary>
	/// Does not derive from TbBasicInfo; an order holds its products as a TbProductInfo array and
	/// keeps its own SelIndex, which defaults to 0.
	/// </summary>
	public class TbOrderInfo
	{
		public TbOrderInfo(string nameNum, DateTime estShipTime, string orderStatus, string moneyAmt, string memo, string recUserName
			, string recUserCelNum, string province, string city, string address, TbInvoiceInfo invoiceNum, TbProductInfo[] prodList
			, int selIndex = 0)
		{
			OrderNameNumber 	= nameNum;
			EstimatedShippingTime = estShipTime;
			this.OrderStatus = orderStatus;
			OrderMoneyAmount 	= moneyAmt;
			OrderMemo			= memo;
			ReceivingUserName 	= recUserName;
			ReceivingUserMobile = recUserCelNum;
			Province 			= province;
			City 				= city;
			Address 			= address;
			// Despite its name, InvoiceNumber holds the whole TbInvoiceInfo object that was passed
			// in.
			InvoiceNumber 		= invoiceNum;
			ProductList 		= prodList;
			SelIndex			= selIndex;
		}

		public string OrderNameNumber {get; private set;}
		public DateTime EstimatedShippingTime {get; private set;}
		public string OrderStatus {get; private set;}
		public string OrderMoneyAmount {get; private set;}
		public string OrderMemo {get; private set;}
		public string ReceivingUserName {get; private set;}
		public string ReceivingUserMobile {get; private set;}
		public string Province {get; private set;}
		public string City {get; private set;}
		public string Address {get; private set;}
		public TbInvoiceInfo InvoiceNumber {get; private set;}
		public TbProductInfo[] ProductList {get; private set;}
		public int SelIndex {get; private set;}
	}

	/// <summary>
	/// Derives from TbBasicInfo directly and not from TbDesignWorkInfoLite, so it has no click,
	/// favourite or update-time fields; wkName and wkThumb go to the base.
	/// </summary>
	public class TbDesignWorkInfoSimple : TbBasicInfo
	{
		public TbDesignWorkInfoSimple(string desWkId, string desId, string wkName, string rmType, string rmSpace
			, string desType, string wkThumb, string price, int index)
			: base(wkName, wkThumb, index)
		{
			DesignWorkId 	= desWkId;
			DesignerId 		= desId;
			RoomType 		= rmType;
			RoomSpace		= rmSpace;
			DesignType 		= desType;
			Price 			= price;
		}

		public string DesignWorkId 	{get; private set;}
		public string DesignerId 	{get; private set;}
		public string RoomType 		{get; private set;}
		public string RoomSpace		{get; private set;}
		public string DesignType 	{get; private set;}
		public string Price 		{get; private set;}
	}

	/// <summary>
	/// Base of the TbDesignWorkInfo chain and also the element type of TbDesignerDetail_NewA's work
	/// list.
	/// </summary>
	public class TbDesignWorkInfoLite : TbBasicInfo
	{
		public TbDesignWorkInfoLite(string id, string name, string thumbUrl, string clickCount, string favourTimes, DateTime updatedTime
			, int selIndex)
			: base(name, thumbUrl, selIndex)
		{
			Id 					= id;
			ClickCount			= clickCount;
			FavourHowManyTimes 	= favourTimes;
			P_UpdatedTime			= updatedTime;
		}

		public string Id{get; private set;}
		public string ClickCount{get; private set;}
		public string FavourHowManyTimes{get; private set;}
		public DateTime P_UpdatedTime {get; private set;}
	}

	/// <summary>
	/// Forwards id, name, thumbnail, counts, update time and index to TbDesignWorkInfoLite, and
	/// stores the designer, room, design type and price fields itself.
	/// </summary>
	public class TbDesignWorkInfo : TbDesignWorkInfoLite
	{
		public TbDesignWorkInfo(string wkId, string designerId, string designerName, string designerThumb, string wkName, string rmType, string rmSpace
			, string designType, string wkThumb, string price, string clickCount, string favTimes, DateTime updatedTime, int selIndex)
			: base(wkId, wkName, wkThumb, clickCount, favTimes, updatedTime, selIndex)
		{
			DesignerId	= designerId;
			DesignerName	= designerName;
			DesignerThumb = designerThumb;
			RoomType 		= rmType;
			RoomSpace		= rmSpace;
			DesignType 	= designType;
			Price 			= price;
		}

		public string DesignerId {get; private set;}
		public string DesignerName {get; private set;}
		public string RoomType {get; private set;}
		public string DesignerThumb {get; private set;}
		public string RoomSpace {get; private set;}
		public string DesignType {get; private set;}
		public string Price {get; private set;}
	}

	public class TbDesignWorkInfoDetail : TbDesignWorkInfo
	{
		/// <summary>
		/// Arguments are remapped on the way up: rmTyId becomes RoomType, desTyId becomes
		/// DesignType, thumbUrl becomes ThumbUrl, money becomes Price and lastUpdatedTime becomes
		/// P_UpdatedTime, while rmSizeId stays here as RoomSize.
		/// </summary>
		public TbDesignWorkInfoDetail(string wId, string desId, string designerName, string designerThumb, string wkName, string rmSizeId
			, string rmTyId, string rmSpace, string desTyId, bool isEdi, string thumbUrl, string descrip, string money
			, string commuId, bool isPubWk, bool isDelete, DateTime addedT, DateTime delTim, string clickC, string favTime
			, string orderCount, DateTime lastUpdatedTime, int selIndex)
			: base(wId, desId, designerName, designerThumb, wkName, rmTyId, rmSpace, desTyId, thumbUrl, money, clickC, favTime
				, lastUpdatedTime, selIndex)
		{
			RoomSize 			= rmSizeId;
			IsEditable 			= isEdi;
			Description 		= descrip;
			CommunityId 		= commuId;
			IsPublishedWork 	= isPubWk;
			IsDeleted 			= isDelete;
			AddedTime 			= addedT;
			// DeletedTime is stored whatever IsDeleted holds; nothing here ties the two together.
			DeletedTime 		= delTim;
			OrderCount 			= orderCount;
		}

		public string RoomSize {get; private set;}
		public bool IsEditable {get; private set;}
		public string Description {get; private set;}
		public string CommunityId {get; private set;}
		public bool IsPublishedWork {get; private set;}
		public bool IsDeleted {get; private set;}
		public DateTime AddedTime {get; private set;}
		public DateTime DeletedTime {get; private set;}
		public string OrderCount {get; private set;}
	}

	/// <summary>
	/// Separate from the TbDesignWorkInfo chain; designWorkName and designWorkImg become Name and
	/// ThumbUrl, and RoomSpaces nests TbRoomSpaceBasic items that each hold TbProductBase goods,
	/// which gives a work, then its spaces, then their goods.
	/// </summary>
	public class TbDesignWorkInfo_NewDetail : TbBasicInfo
	{
		public TbDesignWorkInfo_NewDetail(string designWorkId, string designerId, string designerThumb, string designWorkName, string houseType, string space
			, string designType, string price, string designWorkImg, string descrip, string clicks, string favs, string orderCounts, TbRoomSpaceBasic[] roomSpaces, int selIndex) 
			: base(designWorkName, designWorkImg, selIndex)
		{
			ID_DesignWork		= designWorkId;
			ID_Designer			= designerId;
			Thumb_Designer		= designerThumb;
			Type_of_House 		= houseType;
			Space 				= space;
			Type_of_Design		= designType;
			Price 				= price;
			Description			= descrip;
			Times_Clicked 		= clicks;
			Times_Favoured 		= favs;
			Times_Ordered 		= orderCounts;
			RoomSpaces			= roomSpaces;
		}

		public string ID_DesignWork {get; private set;}
		public string ID_Designer {get; private set;}
		public string Thumb_Designer {get; private set;}
		public string Type_of_House {get; private set;}
		public string Space {get; private set;}
		public string Type_of_Design {get; private set;}
		public string Price {get; private set;}
		public string Description {get; private set;}
		public string Times_Clicked {get; private set;}
		public string Times_Favoured {get; private set;}
		public string Times_Ordered {get; private set;}
		public TbRoomSpaceBasic[] RoomSpaces {get; private set;}
	}

	/// <summary>
	/// This class and the room style, room image type, area style and price classes below share one
	/// shape, a StyleId plus the base fields, with arguments ordered id, name, thumbnail, index.
	/// </summary>
	public class TbDesignStyleInfoLite : TbBasicInfo
	{
		public TbDesignStyleInfoLite(string styleId, string styleName, string thumbUrl, int selIndex) 
			: base(styleName, thumbUrl, selIndex)
		{
			StyleId = styleId;
		}

		public string StyleId {get; private set;}
	}

	public class TbRoomStyleInfoLite : TbBasicInfo
	{
		public TbRoomStyleInfoLite(string styleId, string styleName, string thumbUrl, int selIndex) 
			: base(styleName, thumbUrl, selIndex)
		{
			StyleId = styleId;
		}

		public string StyleId {get; private set;}
	}

	public class TbRoomImageTypeLite : TbBasicInfo
	{
		public TbRoomImageTypeLite(string styleId, string styleName, string thumbUrl, int selIndex) 
			: base(styleName, thumbUrl, selIndex)
		{
			StyleId = styleId;
		}

		public string StyleId {get; private set;}
	}

	public class TbAreaStyleInfoLite : TbBasicInfo
	{
		public TbAreaStyleInfoLite(string styleId, string styleName, string thumbUrl, int selIndex) 
			: base(styleName, thumbUrl, selIndex)
		{
			StyleId = styleId;
		}

		public string StyleId {get; private set;}
	}

	public class TbPriceInfoLite : TbBasicInfo
	{
		public TbPriceInfoLite(string styleId, string styleName, string thumbUrl, int selIndex) 
			: base(styleName, thumbUrl, selIndex)
		{
			StyleId = styleId;
		}

		public string StyleId {get; private set;}
	}

	/// <summary>
	/// catalog comes first and id is stored in the inherited StyleId: new TbQueryInfoLite("c", "7",
	/// "n", "t.png", 2) gives Catalog "c", StyleId "7", Name "n", ThumbUrl "t.png" and SelfIndex 2.
	/// </summary>
	public class TbQueryInfoLite : TbPriceInfoLite
	{
		public TbQueryInfoLite(string catalog, string id, string name, string imgThumb, int selIndex)
			: base(id, name, imgThumb, selIndex)
		{
			Catalog = catalog;
		}

		public string Catalog {get; private set;}
	}

	/// <summary>
	/// Both balances are strings as given; the verification flag is exposed as IsVerifiedAcount.
	/// </summary>
	public class TbBasicAccountInfo
	{
		public TbBasicAccountInfo(string balance, string accumulatedAmt, bool isVerified)
		{
			Balance = balance;
            AccumulatedBalance = accumulatedAmt;
            IsVerifiedAcount = isVerified;
		}

		public string Balance { get; private set; }
		public string AccumulatedBalance { get; private set; }
		public bool IsVerifiedAcount { get; private set; }
	}

	/// <summary>
	/// Only an id and a name, with no thumbnail or index, unlike TbRoomSpaceBasic.
	/// </summary>
	public class TbRoomSpaceLite
	{
		public TbRoomSpaceLite(string spaceId, string spaceName)
		{
			P_SpaceId 	= spaceId;
			P_SpaceName 	= spaceName;
		}

		public string P_SpaceId		{ get; private set; }
		public string P_SpaceName   { get; private set; }
	}

    /// <summary>
    /// Flat list entry with no index; each constructor argument maps to the P_ property of the same
    /// name.
    /// </summary>
    public class TbGoodsToList
    {
        public TbGoodsToList(string GoodsID, string GoodsName, string GoodsURL, string GoodsShopPrice, string GoodsCatName, string GoodsSuppliersName)
        {
			P_GoodsID				    = GoodsID;
			P_GoodsName				    = GoodsName;
			P_GoodsURL				    = GoodsURL;
			P_GoodsShopPrice		    = GoodsShopPrice;
			P_GoodsCatName			    = GoodsCatName;
			P_GoodsSuppliersName	    = GoodsSuppliersName;
        }

		public string P_GoodsID				{ get; private set; }
		public string P_GoodsName			{ get; private set; }
		public string P_GoodsURL			{ get; private set; }
		public string P_GoodsShopPrice		{ get; private set; }
		public string P_GoodsCatName		{ get; private set; }
		public string P_GoodsSuppliersName	{ get; private set; }
    }

	/// <summary>
	/// The arguments start with spaceName and thumbUrl and only then spaceId, unlike the sibling
	/// classes that take the id first.
	/// </summary>
	public class TbRoomSpaceBasic : TbBasicInfo
	{
		public TbRoomSpaceBasic(string spaceName, string thumbUrl, string spaceId, string description
			, TbProductBase[] goodsList, int selIndex)
			: base(spaceName, thumbUrl, selIndex)
		{
			Space_ID 	= spaceId;
			Description = description;
			// The goods array keeps the caller's reference and is stored even when null or empty.
			Goods_List 	= goodsList;
		}

		public string Space_ID {get; private set;}
		public string Description {get; private set;}
		public TbProductBase[] Goods_List {get; private set;}
	}
}
