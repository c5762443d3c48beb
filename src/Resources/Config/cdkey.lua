return { -- gift codes that GiftCode.Use accepts (each must also pass its checksum); none are shipped
}
