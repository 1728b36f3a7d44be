-- The stand-in central database (the ERP's SQL Server database, played by MariaDB): the tables and
-- columns that the app's SQL uses, with types that fit how the code reads them (DECIMAL where it
-- unboxes decimal, BIGINT where it reads long, INT where it unboxes int, TINYINT(1) for flags, which
-- reach the app as bool; SMALLINT where the code multiplies and unboxes int, so the product stays INT),
-- and the ERP's functions and procedures, computed plainly from these tables.
-- Loaded by start.sh on every start: tables are created when missing and keep their rows; routines
-- are replaced. `start.sh reset` starts from empty tables.

-- Users, rights, parameters, logs, locks, devices ------------------------------------------------
CREATE TABLE IF NOT EXISTS tbSolUsuario (
    cdUsuario INT NOT NULL PRIMARY KEY,
    nmUsuario VARCHAR(100) NOT NULL,
    Conta VARCHAR(50) NOT NULL UNIQUE,
    Senha INT NOT NULL                      -- Rotinas.SenhaFator(CONTA, senha)
);
CREATE TABLE IF NOT EXISTS tbSolUsuarioFilial (
    cdUsuario INT NOT NULL,
    cdPessoaFilial INT NOT NULL,
    PRIMARY KEY (cdUsuario, cdPessoaFilial)
);
CREATE TABLE IF NOT EXISTS tbSolUsuarioFuncao (
    cdSistema INT NOT NULL,
    cdUsuario INT NOT NULL,
    cdEmpresa INT NOT NULL,
    cdFuncao INT NOT NULL,
    cdNivel INT NOT NULL DEFAULT 1,
    PRIMARY KEY (cdSistema, cdUsuario, cdEmpresa, cdFuncao)
);
CREATE TABLE IF NOT EXISTS tbSolParametro (
    cdEmpresa INT NOT NULL,
    cdPessoaFilial INT NOT NULL,
    nmParametro VARCHAR(100) NOT NULL,
    valor VARCHAR(500) NULL,
    PRIMARY KEY (cdEmpresa, cdPessoaFilial, nmParametro)
);
CREATE TABLE IF NOT EXISTS tbSolLog (
    cdSolLog BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    cdSistema INT NOT NULL,
    cdPessoaFilial INT NOT NULL,
    iDocTipo INT NOT NULL,
    iDocChave VARCHAR(50) NOT NULL,
    Obs VARCHAR(1000) NULL,
    cdUsuario INT NULL,
    dtLog DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
CREATE TABLE IF NOT EXISTS tbSolLock (
    cdLock INT NOT NULL,
    Chave VARCHAR(50) NOT NULL,
    cdUsuario INT NOT NULL,
    PRIMARY KEY (cdLock, Chave)
);
CREATE TABLE IF NOT EXISTS tbColetor (
    cdColetor INT NOT NULL PRIMARY KEY,
    cdPessoaFilial INT NOT NULL,
    DeviceId VARCHAR(100) NOT NULL
);
CREATE TABLE IF NOT EXISTS tbFilial (
    cdFilial INT NOT NULL PRIMARY KEY,
    cdEmpresa INT NOT NULL,
    nmFilial VARCHAR(100) NOT NULL,
    cdFilialTipo CHAR(1) NOT NULL DEFAULT 'L'
);

-- Products, prices, stock --------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS tbClassificacaoProduto (
    cdEmpresa INT NOT NULL,
    cdClassificacaoProduto INT NOT NULL,
    nmClassificacaoProduto VARCHAR(100) NOT NULL,
    cdClassificacaoProdutoPai INT NULL,
    cdOrdem INT NOT NULL DEFAULT 0,
    PRIMARY KEY (cdEmpresa, cdClassificacaoProduto)
);
CREATE TABLE IF NOT EXISTS tbSuperProduto (
    cdEmpresa INT NOT NULL,
    cdSuperProduto INT NOT NULL,
    cdFilial INT NOT NULL DEFAULT 0,         -- Dorsal filters products by branch
    nmProduto VARCHAR(120) NOT NULL,
    nmProdutoPDV VARCHAR(60) NULL,
    cdClassificacaoProduto INT NULL,
    cdSetorProducao INT NULL,                -- -1: any sector
    inSetorProducaoIngrediente TINYINT(1) NOT NULL DEFAULT 0,
    inSetorProducaoProdutoFinal TINYINT(1) NOT NULL DEFAULT 0,
    inFracionado TINYINT(1) NOT NULL DEFAULT 0,   -- sold by weight (kg)
    PesoLiquido INT NULL,                    -- grams in one unit
    vlVenda DECIMAL(18,2) NULL,
    AtacadoQtde INT NULL, AtacadoPreco DECIMAL(18,2) NULL,
    AtacadoQtde2 INT NULL, AtacadoPreco2 DECIMAL(18,2) NULL,
    AtacadoQtde3 INT NULL, AtacadoPreco3 DECIMAL(18,2) NULL,
    PRIMARY KEY (cdEmpresa, cdSuperProduto)
);
CREATE TABLE IF NOT EXISTS tbProduto (
    cdEmpresa INT NOT NULL,
    cdProduto INT NOT NULL,
    cdSuperProduto INT NOT NULL,
    cdFilial INT NOT NULL DEFAULT 0,
    PRIMARY KEY (cdEmpresa, cdProduto)
);
CREATE TABLE IF NOT EXISTS tbProdutoVenda (
    cdEmpresa INT NOT NULL,
    cdEAN BIGINT NOT NULL,
    cdProduto INT NOT NULL,
    qtVenda DECIMAL(18,4) NOT NULL DEFAULT 1,
    PRIMARY KEY (cdEmpresa, cdEAN)
);
CREATE TABLE IF NOT EXISTS tbSuperProdutoVenda (
    cdEmpresa INT NOT NULL,
    cdSuperProduto INT NOT NULL,
    vlVenda DECIMAL(18,2) NOT NULL,
    vlPromocao DECIMAL(18,2) NULL,
    vlPromocaoFidelidade DECIMAL(18,2) NULL,
    dtInicioPromocao DATE NULL,
    dtFimPromocao DATE NULL,
    AtacadoQtde INT NULL,
    AtacadoDesconto DECIMAL(9,4) NULL,       -- percent
    prDescCartaoFidelidade DECIMAL(9,4) NULL,  -- percent
    PRIMARY KEY (cdEmpresa, cdSuperProduto)
);
CREATE TABLE IF NOT EXISTS tbEmbalagemSuperProduto (
    cdEmpresa INT NOT NULL,
    cdSuperProduto INT NOT NULL,
    cdEmbalagem VARCHAR(10) NOT NULL,
    qtEmbalagem DECIMAL(18,4) NOT NULL,
    PRIMARY KEY (cdEmpresa, cdSuperProduto, cdEmbalagem, qtEmbalagem)
);
CREATE TABLE IF NOT EXISTS tbSuperProdutoFoto (
    cdSuperProduto INT NOT NULL PRIMARY KEY,
    Foto LONGBLOB NULL
);
CREATE TABLE IF NOT EXISTS tbEstoqueTipo (
    cdEstoqueTipo INT NOT NULL PRIMARY KEY,
    nmEstoqueTipo VARCHAR(60) NOT NULL
);
-- Stock of a product in a branch and stock type, with its average cost (fnEstoqueFilial, fnCustoMedioEstoque).
CREATE TABLE IF NOT EXISTS tbEstoque (
    cdPessoaFilial INT NOT NULL,
    cdEstoqueTipo INT NOT NULL,
    cdEmpresa INT NOT NULL,
    cdProduto INT NOT NULL,
    qtEstoque DECIMAL(18,4) NOT NULL DEFAULT 0,
    vlCustoMedio DECIMAL(18,4) NULL,
    PRIMARY KEY (cdPessoaFilial, cdEstoqueTipo, cdEmpresa, cdProduto)
);

-- Stock transfer requests (Comercial) ----------------------------------------------------------------
CREATE TABLE IF NOT EXISTS tbCentroCusto (
    cdCentroCusto INT NOT NULL PRIMARY KEY,
    nmCentroCusto VARCHAR(60) NOT NULL,
    inMorto TINYINT(1) NULL
);
CREATE TABLE IF NOT EXISTS tbEstoqueTipoCentroCustoTransferencia (
    cdCentroCusto INT NOT NULL,
    cdEstoqueTipo INT NOT NULL,
    PRIMARY KEY (cdCentroCusto, cdEstoqueTipo)
);
CREATE TABLE IF NOT EXISTS tbEstoqueTipoCentroCustoTransferenciaSaida (
    cdCentroCusto INT NOT NULL,
    cdEstoqueTipo INT NOT NULL,
    PRIMARY KEY (cdCentroCusto, cdEstoqueTipo)
);
CREATE TABLE IF NOT EXISTS tbMotivoTransferenciaEstoque (
    cdMotivoTransferenciaEstoque INT NOT NULL PRIMARY KEY,
    nmMotivoTransferenciaEstoque VARCHAR(60) NOT NULL
);
CREATE TABLE IF NOT EXISTS tbMovimentacaoSolicitacao (
    cdMovimentacaoSolicitacao INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    cdPessoaFilial INT NOT NULL,
    cdCentroCusto INT NOT NULL,
    cdEstoqueTipo INT NOT NULL,
    cdEstoqueTipoDestino INT NOT NULL,
    Historico VARCHAR(500) NULL,
    dtMovimentacaoSolicitacao DATETIME NOT NULL,
    inEntrada TINYINT(1) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS tbMovimentacaoSolicitacaoItem (
    cdPessoaFilial INT NOT NULL,
    cdMovimentacaoSolicitacao INT NOT NULL,
    cdMovimentacaoSolicitacaoItem INT NOT NULL,
    cdEmpresaProduto INT NOT NULL,
    cdProduto INT NOT NULL,
    cdEmbalagem VARCHAR(10) NOT NULL,
    qtEmbalagem DECIMAL(18,4) NOT NULL,
    qtItem DECIMAL(18,4) NOT NULL,
    qtVolumes INT NOT NULL,
    vlItem DECIMAL(18,4) NULL,
    cdMotivoTransferenciaEstoque INT NULL,
    qtLiberada DECIMAL(18,4) NULL,
    dtLiberada DATETIME NULL,
    cdUsuarioAutorizador INT NULL,
    inTravado TINYINT(1) NOT NULL DEFAULT 0,
    dtEfetivada DATETIME(6) NULL,               -- set when DALVEVIO_ATUALIZA_ESTOQUE_SP moved the stock
    PRIMARY KEY (cdPessoaFilial, cdMovimentacaoSolicitacao, cdMovimentacaoSolicitacaoItem)
);

-- Production (Comercial) -------------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS tbSetorProducao (
    cdSetorProducao INT NOT NULL PRIMARY KEY,
    nmSetorProducao VARCHAR(60) NOT NULL,
    cdCentroCusto INT NULL,
    inSoProduzMenorOuIgual TINYINT(1) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS tbEstoqueSolicitacaoProducao (
    cdEstoqueSolicitacaoProducao INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    cdPessoaFilial INT NOT NULL,
    cdSetorProducao INT NOT NULL,
    Historico VARCHAR(500) NULL,
    cdProduto INT NOT NULL,
    cdEmpresaProduto INT NOT NULL,
    cdEmbalagem VARCHAR(10) NOT NULL,
    qtEmbalagem DECIMAL(18,4) NOT NULL,
    qtItem DECIMAL(18,4) NOT NULL,
    cdUsuarioSolicitou INT NOT NULL,
    dtSolicitacao DATETIME NOT NULL
);
CREATE TABLE IF NOT EXISTS tbEstoqueSolicitacaoProducaoItem (
    cdPessoaFilial INT NOT NULL,
    cdEstoqueSolicitacaoProducao INT NOT NULL,
    cdEstoqueSolicitacaoProducaoItem INT NOT NULL,
    cdProduto INT NOT NULL,
    cdEmpresaProduto INT NOT NULL,
    cdEmbalagem VARCHAR(10) NOT NULL,
    qtEmbalagem DECIMAL(18,4) NOT NULL,
    qtItem DECIMAL(18,4) NOT NULL,
    PRIMARY KEY (cdPessoaFilial, cdEstoqueSolicitacaoProducao, cdEstoqueSolicitacaoProducaoItem)
);

-- WMS: loads, handling units (U.M.A.), locations, production batches --------------------------------------
CREATE TABLE IF NOT EXISTS tbWmsCargaUma (
    cdPessoaFilial INT NOT NULL,
    cdWmsCargaUma BIGINT NOT NULL,
    cdWmsCarga BIGINT NULL,
    Bairro VARCHAR(20) NULL,
    Endereco VARCHAR(20) NULL,
    cdProduto INT NULL,
    cdEmpresaProduto INT NULL,
    cdEmbalagem VARCHAR(10) NULL,
    qtEmbalagem DECIMAL(18,4) NULL,
    qtItem DECIMAL(18,4) NULL,
    PRIMARY KEY (cdPessoaFilial, cdWmsCargaUma)
);
CREATE TABLE IF NOT EXISTS tbWmsEndereco (
    cdPessoaFilial INT NOT NULL,
    Bairro VARCHAR(20) NOT NULL,
    Endereco VARCHAR(20) NOT NULL,
    inPega TINYINT(1) NULL,
    inBloqueadoSistema TINYINT NULL,         -- 2: blocked by pre-storage
    qtEstoque DECIMAL(18,4) NULL,
    cdWmsCargaUma BIGINT NULL,
    vlCustoUnitario DECIMAL(18,4) NULL,
    dtEntrada DATETIME NULL,
    dtValidade DATETIME NULL,
    cdProduto INT NULL,
    cdEmpresaProduto INT NULL,
    cdEmbalagem VARCHAR(10) NULL,
    qtEmbalagem DECIMAL(18,4) NULL,
    PRIMARY KEY (cdPessoaFilial, Bairro, Endereco)
);
CREATE TABLE IF NOT EXISTS tbWmsCargaUmaProducaoLote (
    cdWmsCargaUmaProducaoLote BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    cdPessoaFilial INT NOT NULL,
    nmWmsCargaUmaProducaoLote VARCHAR(100) NOT NULL,
    dtLote DATETIME NOT NULL
);
CREATE TABLE IF NOT EXISTS tbWmsCargaUmaProducaoLoteItem (
    cdPessoaFilial INT NOT NULL,
    cdWmsCargaUmaProducaoLote BIGINT NOT NULL,
    cdWmsCargaUma BIGINT NOT NULL,
    cdProduto INT NOT NULL,
    cdEmpresaProduto INT NOT NULL,
    cdEmbalagem VARCHAR(10) NOT NULL,
    qtEmbalagem DECIMAL(18,4) NOT NULL,
    qtItem DECIMAL(18,4) NOT NULL,
    qtVolumes INT NOT NULL,
    inEntrada TINYINT(1) NOT NULL,
    PRIMARY KEY (cdPessoaFilial, cdWmsCargaUmaProducaoLote, cdWmsCargaUma)
);

-- Loja: restocking requests, label layouts; Comercial: issued invoices (receipt-stub photo) ------------------
CREATE TABLE IF NOT EXISTS tbColetorReabastecimento (
    cdColetorReabastecimento BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    cdProduto INT NOT NULL,
    cdUsuarioSolicitou INT NOT NULL,
    dtSolicitacao DATETIME NOT NULL,
    txObs VARCHAR(500) NULL,
    cdUsuarioReabasteceu INT NULL,
    dtReabastecimento DATETIME NULL
);
CREATE TABLE IF NOT EXISTS tbLayOut (
    cdLayOut INT NOT NULL PRIMARY KEY,
    nmLayOut VARCHAR(60) NOT NULL,
    qtPorPagina INT NOT NULL DEFAULT 1,
    qtColunas INT NOT NULL DEFAULT 1,
    DistVertical SMALLINT NOT NULL,          -- label height, mm
    DistHorizontal SMALLINT NOT NULL,        -- label width, mm
    Logo LONGBLOB NULL,
    LogoAltura SMALLINT NULL,
    LogoLargura INT NULL,
    LogoDistVertical SMALLINT NULL,
    LogoDistHorizontal SMALLINT NULL
);
CREATE TABLE IF NOT EXISTS tbLayOutCampo (
    cdLayOut INT NOT NULL,
    cdCampo INT NOT NULL,                    -- a CamposEtiqueta value
    PosicaoX SMALLINT NULL,
    PosicaoY SMALLINT NULL,
    Largura SMALLINT NULL,
    Altura SMALLINT NULL,
    Alinhamento TINYINT UNSIGNED NULL,
    nmFonte VARCHAR(60) NULL,
    TamanhoFonte SMALLINT NULL,
    inNegrito TINYINT(1) NOT NULL DEFAULT 0,
    inItalico TINYINT(1) NOT NULL DEFAULT 0,
    inBorda TINYINT(1) NULL,
    inReverso TINYINT(1) NULL,
    Texto VARCHAR(200) NULL,
    CorFonte VARCHAR(9) NULL,
    CorFundo VARCHAR(9) NULL,
    PRIMARY KEY (cdLayOut, cdCampo)
);
CREATE TABLE IF NOT EXISTS tbNotaEmitida (
    cdPessoaFilial INT NOT NULL,
    cdNotaEmitida INT NOT NULL,
    Canhoto LONGBLOB NULL,
    PRIMARY KEY (cdPessoaFilial, cdNotaEmitida)
);

-- Dorsal: orders by tab (comanda) -----------------------------------------------------------------------------
CREATE TABLE IF NOT EXISTS tbPedido (
    cdEmpresa INT NOT NULL,
    cdFilial INT NOT NULL,
    cdPedido INT NOT NULL,
    nrSeqPAF INT NULL,
    ComandaFicha INT NOT NULL,
    Obs VARCHAR(500) NULL,
    cdUsuario INT NULL,
    dtPedido DATETIME NOT NULL,
    inCancelado TINYINT(1) NULL,
    hrRegistro DATETIME NULL,
    ComandaHrFechamento DATETIME NULL,
    PRIMARY KEY (cdEmpresa, cdFilial, cdPedido)
);
CREATE TABLE IF NOT EXISTS tbPedidoItem (
    cdEmpresa INT NOT NULL,
    cdFilial INT NOT NULL,
    cdPedido INT NOT NULL,
    cdItem INT NOT NULL,
    cdProdutoEAN BIGINT NOT NULL,
    cdProdutoPedido INT NOT NULL,            -- the super product
    nmProduto VARCHAR(120) NULL,
    qtPedido DECIMAL(18,4) NOT NULL,
    vlProduto DECIMAL(18,2) NOT NULL,
    Obs VARCHAR(500) NULL,
    cdComanda INT NULL,
    inImpresso TINYINT(1) NOT NULL DEFAULT 0,
    cdItemCardapioOriginal INT NULL,
    cdUsuario INT NULL,
    inCancelado TINYINT(1) NULL,
    PRIMARY KEY (cdEmpresa, cdFilial, cdPedido, cdItem)
);

-- Functions ----------------------------------------------------------------------------------------------------
DELIMITER //

CREATE OR REPLACE FUNCTION fnDataSemHora(pData DATETIME) RETURNS DATETIME DETERMINISTIC
    RETURN CAST(DATE(pData) AS DATETIME) //

CREATE OR REPLACE FUNCTION fnNomeProduto(pcdProduto INT, pcdEmpresa INT) RETURNS VARCHAR(120) READS SQL DATA
    RETURN (SELECT s.nmProduto FROM tbProduto p
            JOIN tbSuperProduto s ON s.cdEmpresa = p.cdEmpresa AND s.cdSuperProduto = p.cdSuperProduto
            WHERE p.cdProduto = pcdProduto AND p.cdEmpresa = pcdEmpresa) //

-- "UN" for one unit, else the code and the amount: CX-12, CX-06, KG-2.5.
CREATE OR REPLACE FUNCTION fnNomeEmbalagem(pcdEmbalagem VARCHAR(10), pqtEmbalagem DECIMAL(18,4)) RETURNS VARCHAR(40) DETERMINISTIC
    RETURN IF(pqtEmbalagem = 1, pcdEmbalagem,
              CONCAT(pcdEmbalagem, '-', IF(pqtEmbalagem < 10 AND pqtEmbalagem = FLOOR(pqtEmbalagem), LPAD(FLOOR(pqtEmbalagem), 2, '0'),
                                           TRIM(TRAILING '.' FROM TRIM(TRAILING '0' FROM pqtEmbalagem))))) //

-- Weight in grams of qtEmbalagem units in the package: a product sold by weight counts 1000 g per unit (kg).
CREATE OR REPLACE FUNCTION fnPesoProdutoEmGramas(pcdEmpresa INT, pcdProduto INT, pcdEmbalagem VARCHAR(10), pqtEmbalagem DECIMAL(18,4))
    RETURNS DECIMAL(18,4) READS SQL DATA
    RETURN (SELECT IF(s.inFracionado, 1000, IFNULL(s.PesoLiquido, 0)) * pqtEmbalagem
            FROM tbProduto p JOIN tbSuperProduto s ON s.cdEmpresa = p.cdEmpresa AND s.cdSuperProduto = p.cdSuperProduto
            WHERE p.cdEmpresa = pcdEmpresa AND p.cdProduto = pcdProduto) //

-- Stock of the product in the branch and stock type (the second argument, always 0 in the app, is not modelled).
CREATE OR REPLACE FUNCTION fnEstoqueFilial(pcdPessoaFilial INT, pcdLocal INT, pcdProduto INT, pcdEmpresa INT, pcdEstoqueTipo INT)
    RETURNS DECIMAL(18,4) READS SQL DATA
    RETURN (SELECT SUM(qtEstoque) FROM tbEstoque
            WHERE cdPessoaFilial = pcdPessoaFilial AND cdProduto = pcdProduto AND cdEmpresa = pcdEmpresa AND cdEstoqueTipo = pcdEstoqueTipo) //

CREATE OR REPLACE FUNCTION fnCustoMedioEstoque(pcdPessoaFilial INT, pcdLocal INT, pcdProduto INT, pcdEmpresa INT, pcdEstoqueTipo INT)
    RETURNS DECIMAL(18,4) READS SQL DATA
    RETURN (SELECT vlCustoMedio FROM tbEstoque
            WHERE cdPessoaFilial = pcdPessoaFilial AND cdProduto = pcdProduto AND cdEmpresa = pcdEmpresa AND cdEstoqueTipo = pcdEstoqueTipo) //

-- Prices are per company (tbSuperProdutoVenda); the promotion holds from dtInicioPromocao to dtFimPromocao.
CREATE OR REPLACE FUNCTION fnPrecoSuperProdutoVendaNormal(pcdSuperProduto INT, pcdEmpresa INT, pcdEmpresaPreco INT, pData DATETIME)
    RETURNS DECIMAL(18,2) READS SQL DATA
    RETURN (SELECT vlVenda FROM tbSuperProdutoVenda WHERE cdSuperProduto = pcdSuperProduto AND cdEmpresa = pcdEmpresaPreco) //

CREATE OR REPLACE FUNCTION fnPrecoSuperProdutoVendaPromocao(pcdSuperProduto INT, pcdEmpresa INT, pData DATETIME)
    RETURNS DECIMAL(18,2) READS SQL DATA
    RETURN (SELECT vlPromocao FROM tbSuperProdutoVenda
            WHERE cdSuperProduto = pcdSuperProduto AND cdEmpresa = pcdEmpresa AND DATE(pData) BETWEEN dtInicioPromocao AND dtFimPromocao) //

-- The branch (last argument) is not modelled: the stand-in has no promotions of one branch only.
CREATE OR REPLACE FUNCTION fnPrecoSuperProdutoVendaPromocaoFilial(pcdSuperProduto INT, pcdEmpresa INT, pData DATETIME, pcdFilial INT)
    RETURNS DECIMAL(18,2) READS SQL DATA
    RETURN fnPrecoSuperProdutoVendaPromocao(pcdSuperProduto, pcdEmpresa, pData) //

CREATE OR REPLACE FUNCTION fnPrecoSuperProdutoVendaPromocaoFidelidadeFilial(pcdSuperProduto INT, pcdEmpresa INT, pData DATETIME, pcdFilial INT)
    RETURNS DECIMAL(18,2) READS SQL DATA
    RETURN (SELECT vlPromocaoFidelidade FROM tbSuperProdutoVenda
            WHERE cdSuperProduto = pcdSuperProduto AND cdEmpresa = pcdEmpresa AND DATE(pData) BETWEEN dtInicioPromocao AND dtFimPromocao) //

-- Price of a product today: the promotion when in force, else the normal price (Rotinas, scale labels with price).
CREATE OR REPLACE FUNCTION fnPreco(pcdProduto INT, pcdEmpresa INT, pcdFilial INT) RETURNS DECIMAL(18,2) READS SQL DATA
    RETURN (SELECT IFNULL(fnPrecoSuperProdutoVendaPromocaoFilial(p.cdSuperProduto, p.cdEmpresa, NOW(), pcdFilial),
                          fnPrecoSuperProdutoVendaNormal(p.cdSuperProduto, p.cdEmpresa, p.cdEmpresa, NOW()))
            FROM tbProduto p WHERE p.cdProduto = pcdProduto AND p.cdEmpresa = pcdEmpresa) //

-- Code of the ancestor at level pNivel (1 = the top) of a classification; NULL past the depth of the tree.
CREATE OR REPLACE FUNCTION fnCodigoHierarquiaNivel(pcdClassificacao INT, pcdEmpresa INT, pNivel INT) RETURNS INT READS SQL DATA
BEGIN
    DECLARE caminho VARCHAR(1000) DEFAULT '';
    DECLARE atual INT DEFAULT pcdClassificacao;
    DECLARE profundidade INT DEFAULT 0;
    WHILE profundidade < 50 AND EXISTS (SELECT 1 FROM tbClassificacaoProduto WHERE cdEmpresa = pcdEmpresa AND cdClassificacaoProduto = atual) DO
        SET caminho = CONCAT(atual, ',', caminho),
            profundidade = profundidade + 1,
            atual = (SELECT cdClassificacaoProdutoPai FROM tbClassificacaoProduto WHERE cdEmpresa = pcdEmpresa AND cdClassificacaoProduto = atual);
    END WHILE;
    IF pNivel < 1 OR pNivel > profundidade THEN RETURN NULL; END IF;
    RETURN CAST(SUBSTRING_INDEX(SUBSTRING_INDEX(caminho, ',', pNivel), ',', -1) AS SIGNED);
END //

-- Names from the top down to the classification: "MERCEARIA / BEBIDAS"; NULL when it does not exist.
CREATE OR REPLACE FUNCTION fnClassificacaoNomeCompleto(pcdClassificacao INT, pcdEmpresa INT) RETURNS VARCHAR(1000) READS SQL DATA
BEGIN
    DECLARE nome VARCHAR(1000) DEFAULT NULL;
    DECLARE atual INT DEFAULT pcdClassificacao;
    DECLARE profundidade INT DEFAULT 0;
    WHILE atual IS NOT NULL AND profundidade < 50 DO
        SET nome = CONCAT_WS(' / ', (SELECT nmClassificacaoProduto FROM tbClassificacaoProduto WHERE cdEmpresa = pcdEmpresa AND cdClassificacaoProduto = atual), nome),
            atual = (SELECT cdClassificacaoProdutoPai FROM tbClassificacaoProduto WHERE cdEmpresa = pcdEmpresa AND cdClassificacaoProduto = atual),
            profundidade = profundidade + 1;
    END WHILE;
    RETURN NULLIF(nome, '');
END //

-- Procedures ---------------------------------------------------------------------------------------------------
-- Dorsal login: the user row whose account and SenhaFator match.
CREATE OR REPLACE PROCEDURE sp_valrebex_login(pConta VARCHAR(50), pSenha VARCHAR(20)) READS SQL DATA
    SELECT cdUsuario, nmUsuario, Conta, Senha FROM tbSolUsuario WHERE Conta = pConta AND CAST(Senha AS CHAR) = pSenha //

-- Applies the released stock transfers not yet applied: the quantity leaves the origin stock type
-- and enters the destination one, in the request's branch; each item is marked with the moment it was applied.
CREATE OR REPLACE PROCEDURE DALVEVIO_ATUALIZA_ESTOQUE_SP() MODIFIES SQL DATA
BEGIN
    DECLARE marca DATETIME(6) DEFAULT NOW(6);
    UPDATE tbMovimentacaoSolicitacaoItem SET dtEfetivada = marca
        WHERE dtEfetivada IS NULL AND qtLiberada IS NOT NULL AND inTravado = 0;
    INSERT INTO tbEstoque (cdPessoaFilial, cdEstoqueTipo, cdEmpresa, cdProduto, qtEstoque)
        SELECT m.cdPessoaFilial, m.cdEstoqueTipo, i.cdEmpresaProduto, i.cdProduto, -SUM(i.qtLiberada)
        FROM tbMovimentacaoSolicitacaoItem i JOIN tbMovimentacaoSolicitacao m USING (cdPessoaFilial, cdMovimentacaoSolicitacao)
        WHERE i.dtEfetivada = marca GROUP BY 1, 2, 3, 4
    ON DUPLICATE KEY UPDATE qtEstoque = qtEstoque + VALUES(qtEstoque);
    INSERT INTO tbEstoque (cdPessoaFilial, cdEstoqueTipo, cdEmpresa, cdProduto, qtEstoque)
        SELECT m.cdPessoaFilial, m.cdEstoqueTipoDestino, i.cdEmpresaProduto, i.cdProduto, SUM(i.qtLiberada)
        FROM tbMovimentacaoSolicitacaoItem i JOIN tbMovimentacaoSolicitacao m USING (cdPessoaFilial, cdMovimentacaoSolicitacao)
        WHERE i.dtEfetivada = marca GROUP BY 1, 2, 3, 4
    ON DUPLICATE KEY UPDATE qtEstoque = qtEstoque + VALUES(qtEstoque);
END //

-- Opens the tab: a new order for the branch and tab unless one is open (not cancelled, not closed).
CREATE OR REPLACE PROCEDURE spInsereComandaDoPedido(pcdFilial INT, pComandaFicha INT) MODIFIES SQL DATA
BEGIN
    IF NOT EXISTS (SELECT 1 FROM tbPedido WHERE cdFilial = pcdFilial AND ComandaFicha = pComandaFicha
                   AND IFNULL(inCancelado, 0) = 0 AND hrRegistro IS NULL AND ComandaHrFechamento IS NULL) THEN
        INSERT INTO tbPedido (cdEmpresa, cdFilial, cdPedido, ComandaFicha, dtPedido, inCancelado)
            SELECT f.cdEmpresa, f.cdFilial,
                   (SELECT IFNULL(MAX(cdPedido), 0) + 1 FROM tbPedido WHERE cdEmpresa = f.cdEmpresa AND cdFilial = f.cdFilial),
                   pComandaFicha, NOW(), 0
            FROM tbFilial f WHERE f.cdFilial = pcdFilial;
        IF ROW_COUNT() = 0 THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Filial não cadastrada.';
        END IF;
    END IF;
END //

-- Adds a product (by EAN, or by product code) to the open order of the tab, opening it when needed.
CREATE OR REPLACE PROCEDURE spPedidoComandaCardapio(pcdFilial INT, pComandaFicha INT, pcdProduto BIGINT, pQtde DECIMAL(18,4),
    pValor DECIMAL(18,2), pObsPedido VARCHAR(500), pObsItem VARCHAR(500), pJaImpresso TINYINT(1),
    pcdItemCardapioOriginal INT, pcdUsuario INT, pnmProduto VARCHAR(120)) MODIFIES SQL DATA
BEGIN
    DECLARE vEmpresa, vPedido, vSuper INT;
    CALL spInsereComandaDoPedido(pcdFilial, pComandaFicha);
    SELECT cdEmpresa, cdPedido INTO vEmpresa, vPedido FROM tbPedido
        WHERE cdFilial = pcdFilial AND ComandaFicha = pComandaFicha
          AND IFNULL(inCancelado, 0) = 0 AND hrRegistro IS NULL AND ComandaHrFechamento IS NULL
        ORDER BY cdPedido DESC LIMIT 1;
    SET vSuper = IFNULL(
        (SELECT p.cdSuperProduto FROM tbProdutoVenda v JOIN tbProduto p ON p.cdEmpresa = v.cdEmpresa AND p.cdProduto = v.cdProduto
         WHERE v.cdEmpresa = vEmpresa AND v.cdEAN = pcdProduto LIMIT 1),
        (SELECT cdSuperProduto FROM tbProduto WHERE cdEmpresa = vEmpresa AND cdProduto = pcdProduto LIMIT 1));
    IF vSuper IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Produto não cadastrado.';
    END IF;
    INSERT INTO tbPedidoItem (cdEmpresa, cdFilial, cdPedido, cdItem, cdProdutoEAN, cdProdutoPedido, nmProduto, qtPedido,
                              vlProduto, Obs, cdComanda, inImpresso, cdItemCardapioOriginal, cdUsuario, inCancelado)
        SELECT vEmpresa, pcdFilial, vPedido, IFNULL(MAX(cdItem), 0) + 1, pcdProduto, vSuper, pnmProduto, pQtde,
               pValor, pObsItem, pComandaFicha, IFNULL(pJaImpresso, 0), pcdItemCardapioOriginal, pcdUsuario, 0
        FROM tbPedidoItem WHERE cdEmpresa = vEmpresa AND cdFilial = pcdFilial AND cdPedido = vPedido;
    IF IFNULL(pObsPedido, '') <> '' THEN
        UPDATE tbPedido SET Obs = pObsPedido WHERE cdEmpresa = vEmpresa AND cdFilial = pcdFilial AND cdPedido = vPedido;
    END IF;
    UPDATE tbPedido SET cdUsuario = IFNULL(cdUsuario, pcdUsuario) WHERE cdEmpresa = vEmpresa AND cdFilial = pcdFilial AND cdPedido = vPedido;
END //

-- Cancels pQtde of the product on the open order of the tab: the newest item of that very quantity,
-- or, when none has it, newest items first: an item wholly covered is cancelled, the last one is reduced.
CREATE OR REPLACE PROCEDURE spCancelaItemPedido(pcdFilial INT, pComandaFicha INT, pcdProduto BIGINT, pQtde DECIMAL(18,4)) MODIFIES SQL DATA
BEGIN
    DECLARE resta DECIMAL(18,4) DEFAULT pQtde;
    DECLARE vEmpresa, vPedido, vItem INT;
    DECLARE vQt DECIMAL(18,4);
    DECLARE fim INT DEFAULT 0;
    DECLARE itens CURSOR FOR
        SELECT i.cdEmpresa, i.cdPedido, i.cdItem, i.qtPedido FROM tbPedidoItem i
        JOIN tbPedido p ON p.cdEmpresa = i.cdEmpresa AND p.cdFilial = i.cdFilial AND p.cdPedido = i.cdPedido
        WHERE p.cdFilial = pcdFilial AND p.ComandaFicha = pComandaFicha AND i.cdProdutoEAN = pcdProduto
          AND IFNULL(p.inCancelado, 0) = 0 AND IFNULL(i.inCancelado, 0) = 0
          AND p.hrRegistro IS NULL AND p.ComandaHrFechamento IS NULL
        ORDER BY i.qtPedido = pQtde DESC, i.cdPedido DESC, i.cdItem DESC;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET fim = 1;
    OPEN itens;
    laco: LOOP
        FETCH itens INTO vEmpresa, vPedido, vItem, vQt;
        IF fim = 1 OR resta <= 0 THEN LEAVE laco; END IF;
        IF vQt <= resta THEN
            UPDATE tbPedidoItem SET inCancelado = 1
                WHERE cdEmpresa = vEmpresa AND cdFilial = pcdFilial AND cdPedido = vPedido AND cdItem = vItem;
        ELSE
            UPDATE tbPedidoItem SET qtPedido = qtPedido - resta
                WHERE cdEmpresa = vEmpresa AND cdFilial = pcdFilial AND cdPedido = vPedido AND cdItem = vItem;
        END IF;
        SET resta = resta - LEAST(vQt, resta);
    END LOOP;
    CLOSE itens;
END //

DELIMITER ;

-- Issue 9: Loja scan sessions, store inventory counts, label and poster print requests, label data --------------
CREATE TABLE IF NOT EXISTS tbColetorLeituraTipo (
    cdColetorLeituraTipo INT NOT NULL PRIMARY KEY,
    nmColetorLeituraTipo VARCHAR(60) NOT NULL,
    inRepeteProduto TINYINT(1) NOT NULL DEFAULT 0,   -- a product may be read more than once
    inData TINYINT(1) NOT NULL DEFAULT 0             -- each read asks for a date
);
CREATE TABLE IF NOT EXISTS tbColetorLeitura (
    cdColetorLeitura BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    cdPessoaFilial INT NOT NULL,
    Titulo VARCHAR(100) NOT NULL,
    cdColetorLeituraTipo INT NOT NULL,
    cdUsuario INT NOT NULL,
    dtLeitura DATETIME NOT NULL
);
CREATE TABLE IF NOT EXISTS tbColetorLeituraItem (
    cdColetorLeitura BIGINT NOT NULL,
    cdColetorLeituraItem INT NOT NULL,
    cdEAN BIGINT NOT NULL,
    qtLeitura DECIMAL(18,4) NOT NULL,
    dtInformada DATETIME NULL,
    PRIMARY KEY (cdColetorLeitura, cdColetorLeituraItem)
);
-- One count per branch, mode (ModoInventario: 1 count, 2 check), local and EAN.
CREATE TABLE IF NOT EXISTS tbInventarioLoja (
    cdEmpresa INT NOT NULL,
    cdPessoaFilial INT NOT NULL,
    cdModoInventario INT NOT NULL,
    cdLocal INT NOT NULL,
    cdEAN BIGINT NOT NULL,
    qtContagem DECIMAL(18,4) NOT NULL,
    cdUsuario INT NOT NULL,
    dtContagem DATETIME NOT NULL,
    PRIMARY KEY (cdEmpresa, cdPessoaFilial, cdModoInventario, cdLocal, cdEAN)
);
CREATE TABLE IF NOT EXISTS tbImpressoSolicitacao (
    cdImpressoSolicitacao BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    cdEmpresa INT NOT NULL,
    cdPessoaFilial INT NOT NULL,
    cdProduto INT NOT NULL,
    cdEAN BIGINT NULL,
    cdImpresso INT NOT NULL,                 -- Impresso: 1 label, 2 poster
    cdUsuario INT NOT NULL,
    dtSolicitacao DATETIME NOT NULL
);
-- What a shelf label shows besides names and prices.
ALTER TABLE tbSuperProduto
    ADD COLUMN IF NOT EXISTS cdUnidadeMedida VARCHAR(5) NULL,        -- unit of PesoLiquido on the label: G, ML, CM; NULL: UN
    ADD COLUMN IF NOT EXISTS CodigoFabricante VARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS prTotalTributos DECIMAL(9,4) NULL,      -- percent of the price
    ADD COLUMN IF NOT EXISTS qtEmbalagemExpedicao DECIMAL(18,4) NULL,
    ADD COLUMN IF NOT EXISTS vlEmbalagemExpedicao DECIMAL(18,2) NULL;
-- Issue 7: production sectors belong to a branch (ProducaoPorSetor lists the branch's sectors).
ALTER TABLE tbSetorProducao ADD COLUMN IF NOT EXISTS cdPessoaFilial INT NOT NULL DEFAULT 0;
-- Issue 8: Comercial orders: clients with their price table and payment condition, sellers; the orders
-- the collector sends go to tbPedido/tbPedidoItem (cdPedido is given by the database; ComandaFicha 0;
-- the item keeps the product code in cdProdutoEAN, as spPedidoComandaCardapio accepts it) ---------------------
CREATE TABLE IF NOT EXISTS tbTabelaPreco (
    cdTabela INT NOT NULL PRIMARY KEY,
    nmTabela VARCHAR(60) NOT NULL,
    Fator DECIMAL(9,4) NOT NULL DEFAULT 1      -- the client's price: the product's price times Fator
);
CREATE TABLE IF NOT EXISTS tbCondicaoPagamento (
    cdCondicao INT NOT NULL PRIMARY KEY,
    nmCondicao VARCHAR(60) NOT NULL
);
CREATE TABLE IF NOT EXISTS tbVendedor (
    cdVendedor INT NOT NULL PRIMARY KEY,
    Nome VARCHAR(60) NOT NULL
);
CREATE TABLE IF NOT EXISTS tbPessoaComercial (
    cdPessoaComercial INT NOT NULL PRIMARY KEY,
    nmPessoa VARCHAR(120) NOT NULL,
    CpfCnpj BIGINT NOT NULL,
    CpfCnpjFormatado VARCHAR(20) NOT NULL,
    Endereco VARCHAR(200) NULL,
    cdTabela INT NOT NULL,
    cdCondicao INT NOT NULL
);
ALTER TABLE tbPedido ADD KEY IF NOT EXISTS ixPedidoCodigo (cdPedido), MODIFY cdPedido INT NOT NULL AUTO_INCREMENT,
    ADD COLUMN IF NOT EXISTS cdPessoaComercial INT NULL, ADD COLUMN IF NOT EXISTS cdCondicao INT NULL,
    ADD COLUMN IF NOT EXISTS cdVendedor INT NULL, ADD COLUMN IF NOT EXISTS nmPedido VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS vlTotal DECIMAL(18,2) NULL;
ALTER TABLE tbPedidoItem ADD COLUMN IF NOT EXISTS cdEmbalagem VARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS qtEmbalagem DECIMAL(18,4) NULL;
